using System.Collections.Generic;
using System.Linq;

namespace Belrofen.Common
{
    /// <summary>
    /// Kind of an uploaded file, from its Content-Type. Unknown, None and Unsupported are one
    /// value: a content type that is not accepted.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Unknown, None and Unsupported all hold 0, as does default(FileType). A switch may use
        /// only one of the three as a case label, and ToString may print any of the three names.
        /// </summary>
        Unknown = 0,
        None = Unknown,
        Unsupported = Unknown,
        /// <summary>
        /// Png is 1 because it follows Unsupported, which is 0. Later members count up from there,
        /// so inserting a member renumbers every member after it.
        /// </summary>
        Png,
        Jpeg,
        Gif,
        Bmp,
        Svg,
        Webp,
        Csv,
        Json,
    }

    public static class MimeUtils
    {
        /// <summary>
        /// Keys are lower case and compared with the default case-sensitive comparer. MediaType
        /// lowercases its input before lookup, so a mixed-case key here would never match.
        /// </summary>
        private static readonly Dictionary<string, FileType> ImageTypes = new Dictionary<string, FileType>
        {
            ["image/png"] = FileType.Png,
            ["image/jpeg"] = FileType.Jpeg,
            ["image/jpg"] = FileType.Jpeg,
            ["image/pjpeg"] = FileType.Jpeg,
            ["image/gif"] = FileType.Gif,
            ["image/bmp"] = FileType.Bmp,
            ["image/svg+xml"] = FileType.Svg,
            ["image/webp"] = FileType.Webp,
        };

        // Browsers on Windows send .csv files as application/vnd.ms-excel.
        private static readonly string[] CsvTypes = { "text/csv", "application/csv", "text/comma-separated-values", "application/vnd.ms-excel", "text/plain" };

        /// <summary>
        /// These entries are also lower case, because Contains compares them exactly against the
        /// lowercased media type.
        /// </summary>
        private static readonly string[] JsonTypes = { "application/json", "text/json" };

        private static readonly Dictionary<FileType, string> Extensions = new Dictionary<FileType, string>
        {
            [FileType.Png] = ".png",
            [FileType.Jpeg] = ".jpg",
            [FileType.Gif] = ".gif",
            [FileType.Bmp] = ".bmp",
            [FileType.Svg] = ".svg",
            [FileType.Webp] = ".webp",
            [FileType.Csv] = ".csv",
            [FileType.Json] = ".json",
        };

        public static FileType GetImageFileType(string contentType)
        {
            // A null, blank or unlisted content type returns Unknown, never an exception.
            return ImageTypes.TryGetValue(MediaType(contentType), out var type) ? type : FileType.Unknown;
        }

        public static FileType GetCsvFileType(string contentType)
        {
            // text/plain is in CsvTypes, so any plain-text upload is treated as CSV.
            return CsvTypes.Contains(MediaType(contentType)) ? FileType.Csv : FileType.Unknown;
        }

        public static FileType GetObjectFileType(string contentType)
        {
            return JsonTypes.Contains(MediaType(contentType)) ? FileType.Json : FileType.Unknown;
        }

        /// <summary>
        /// The file extension with its dot (".png"), or "" for Unknown.
        /// </summary>
        public static string GetExtension(FileType fileType)
        {
            return Extensions.TryGetValue(fileType, out var extension) ? extension : string.Empty;
        }

        /// <summary>
        /// "Text/CSV; charset=utf-8" gives "text/csv".
        /// </summary>
        private static string MediaType(string contentType)
        {
            // Null becomes "". Split always returns at least one element, so [0] cannot fail, and
            // "" matches no table entry. Parameters after ';' are dropped.
            return (contentType ?? string.Empty).Split(';')[0].Trim().ToLowerInvariant();
        }
    }
}

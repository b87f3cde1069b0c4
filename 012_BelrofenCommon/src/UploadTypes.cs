namespace Belrofen.Common
{
    /// <summary>
    /// A language a media item is offered in.
    /// </summary>
    public class Language
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Result of storing an uploaded file.
    /// </summary>
    public class UploadItemResult
    {
        public bool Success { get; set; }

        public string FileStorePath { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// A file read from the file store, with its content type.
    /// </summary>
    public class FileData
    {
        public byte[] Data { get; set; }

        public int Size { get; set; }

        public string Path { get; set; }

        public string Filename { get; set; }

        public string MimeTye { get; set; }
    }
}

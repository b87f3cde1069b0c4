/*
 * Helpers for LiteDB files: one opens a file read-only to check that LiteDB can read its format,
 * and the other pulls the filename out of a connection string. A caller can extract the filename
 * first and then pass it to the check.
 */
using LiteDB;
using Serilog;
using System.Data.Common;

namespace Belrofen.LiteDbSupport
{
    public static class LiteDBUtils
    {
        /// <summary>
        /// Returns true if the file opens and its user version can be read, and false only for
        /// LiteDB error code 103; any other exception propagates.
        /// </summary>
        public static bool IsDatabaseVersionValid(string filename)
        {
            LiteDatabase? db = null;

            try
            {
                // The file is opened read-only, so the check does not write to it.
                db = new LiteDatabase($"filename={filename};ReadOnly=true", null);

                var version = db.UserVersion;

                Log.Debug("Database '{Filename}' - user schema version: {UserVersion}", filename, version);

                // No exceptions received, database is readable.
                return true;
            }
            catch (LiteException ex)
            {
                // 103 is a version incompatibility.
                if (ex.ErrorCode != 103)
                {
                    throw;
                }

                // Version mismatch, probably a migration is required.
            }
            finally
            {
                // Runs on the rethrow path too, so the database is always disposed.
                db?.Dispose();
            }

            return false;
        }

        public static string? GetFilenameFromConnectionString(string connectionString)
        {
            var dbConnectionStringBuilder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // DbConnectionStringBuilder matches keys case-insensitively, so "Filename=" also
            // works; the method returns null when the key is absent.
            if (dbConnectionStringBuilder.TryGetValue("filename", out var filename))
            {
                return filename.ToString();
            }

            return null;
        }
    }
}

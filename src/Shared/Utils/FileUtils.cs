using System;
using System.IO;

namespace Shared.Utils
{
    /// <summary>
    /// File operations which never throw: a failure gives an unset, null or false result.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Reads the file at <paramref name="path"/> with <paramref name="loader"/>; unset if the file can't be read.
        /// </summary>
        public static Optional<T> TryLoad<T>(string path, Func<Stream, T> loader)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return new Optional<T>(loader(stream));
                    }
                }
            }
            catch (Exception)
            {
                // Unreadable: treated as missing
            }
            return new Optional<T>();
        }

        /// <summary>
        /// Replaces the file at <paramref name="path"/> with what <paramref name="write"/> writes, creating its folder if needed.
        /// The old file is kept if writing fails.
        /// </summary>
        public static bool TryOverride(string path, Action<Stream> write)
        {
            var temporary = path + ".tmp";
            try
            {
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (var stream = File.Create(temporary))
                {
                    write(stream);
                }
                if (File.Exists(path))
                {
                    File.Replace(temporary, path, null);
                }
                else
                {
                    File.Move(temporary, path);
                }
                return true;
            }
            catch (Exception)
            {
                TryDelete(temporary);
                return false;
            }
        }

        /// <summary>
        /// Deletes the file at <paramref name="path"/>; true if it is gone.
        /// </summary>
        public static bool TryDelete(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder (with all it holds) or file at <paramref name="path"/>; true if it is gone.
        /// </summary>
        public static bool TryDeleteRecursive(string path)
        {
            if (!Directory.Exists(path))
            {
                return TryDelete(path);
            }

            try
            {
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the folder at <paramref name="path"/> unless it exists; null if that fails.
        /// </summary>
        public static DirectoryInfo TryCreateFolder(string path)
        {
            try
            {
                return Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

using System;
using System.IO;

namespace DeepL.Utilities.FileSystem
{
    public interface IFileSystem
    {
        bool IsFileExists(string path);
        bool IsDirectoryExists(string path);
        bool IsDirectoryWritable(string path);
        long DetermineFileSizeBytes(string path);
    }

    internal class LocalFileSystem : IFileSystem
    {
        public bool IsFileExists(string path) => File.Exists(path);

        public bool IsDirectoryExists(string path) => Directory.Exists(path);

        public bool IsDirectoryWritable(string path)
        {
            var probe = Path.Combine(path, Path.GetRandomFileName());
            try
            {
                File.WriteAllBytes(probe, Array.Empty<byte>());
                File.Delete(probe);
                return true;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                return false;
            }
        }

        public long DetermineFileSizeBytes(string path) => new FileInfo(path).Length;
    }

    public static class FileExtensions
    {
        public static string GetExtension(string path) => Path.GetExtension(path).ToLowerInvariant();
    }
}

using System.Collections.Generic;
using System.Linq;
using DeepL.Utilities.FileSystem;

namespace DeepL.Models.DocumentTranslation
{
    public static class DocumentExtensions
    {
        private static readonly Dictionary<string, (int Free, int Pro)> maxFileSizesMiB = new Dictionary<string, (int Free, int Pro)>
        {
            [".docx"] = (10, 30),
            [".pptx"] = (10, 30),
            [".xlsx"] = (10, 30),
            [".pdf"] = (10, 30),
            [".html"] = (5, 5),
            [".txt"] = (1, 1),
        };

        public static int GetMaxAllowedFileSizeForUploadMiB(this string extension, bool forPro)
        {
            var maxFileSizeMiB = maxFileSizesMiB.TryGetValue(extension, out var sizes) ? sizes : maxFileSizesMiB[".docx"];
            return forPro ? maxFileSizeMiB.Pro : maxFileSizeMiB.Free;
        }
    }

    public interface ISupportedFileExtensions
    {
        bool IsFileDocumentTranslationSupported(string filename, bool isLoggedIn);
        IEnumerable<string> GetExtensions(bool isLoggedIn);
        IEnumerable<string> GetDocumentTranslationExtensions(bool isLoggedIn);
    }

    internal class SupportedFileExtensions : ISupportedFileExtensions
    {
        private static readonly string[] extensions = { ".docx", ".pptx", ".pdf", ".txt", ".html" };
        private static readonly string[] proOnlyExtensions = { ".xlsx" };

        public IEnumerable<string> GetExtensions(bool isLoggedIn) => isLoggedIn ? extensions.Concat(proOnlyExtensions) : extensions;

        public IEnumerable<string> GetDocumentTranslationExtensions(bool isLoggedIn) => GetExtensions(isLoggedIn);

        public bool IsFileDocumentTranslationSupported(string filename, bool isLoggedIn) =>
            GetExtensions(isLoggedIn).Contains(FileExtensions.GetExtension(filename));
    }
}

/*
 * Represents one file queued for document translation. It splits the path into display name,
 * extension and directory once, at construction. Equality and hashing use only the full path, so
 * collections such as the pending list can spot a file that is already queued.
 */
using DeepL.Models.DocumentTranslation;
using DeepL.Utilities.Extensions;

namespace DeepL.ViewModels.DocumentTranslation
{
    public class PendingFileViewModel
    {
        public string FullFilename { get; }

        public string DisplayName { get; }

        public string Extension { get; }

        public string Directory { get; }

        /// <summary>
        /// The parts are computed once and never change. If GetDirectory returns null, Directory
        /// becomes an empty string.
        /// </summary>
        public PendingFileViewModel(string fullFilename)
        {
            FullFilename = fullFilename;
            DisplayName = fullFilename.GetFileName();
            Extension = Document.GetExtension(fullFilename);
            Directory = fullFilename.GetDirectory() ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PendingFileViewModel;
            // string.Equals(string) is ordinal and case-sensitive, so two paths that differ only
            // in letter case count as different files.
            return other != null && other.FullFilename.Equals(FullFilename);
        }

        public override int GetHashCode()
        {
            return FullFilename.GetHashCode();
        }

        public override string ToString() => FullFilename;
    }
}

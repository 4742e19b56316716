using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.Utilities.FileSystem;

namespace DeepL.Models.DocumentTranslation
{
    public class Document : INotifyPropertyChanged
    {
        private DocumentStatus status = new DocumentStatus(default);
        private CultureInfo detectedSourceLanguage;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FileName { get; }
        public string DisplayName => Path.GetFileName(FileName);
        public string Extension => GetExtension(FileName);
        public CultureInfo TargetLanguage { get; }
        public DateTimeOffset Time { get; }
        public IUser User { get; }
        public string TargetFileName { get; }
        public DocTransFormality Formality { get; }
        public string TermbaseId { get; set; }
        public string TermbaseDictionaryId { get; set; }

        public DocumentStatus Status
        {
            get => status;
            set
            {
                status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public CultureInfo DetectedSourceLanguage
        {
            get => detectedSourceLanguage;
            set
            {
                detectedSourceLanguage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DetectedSourceLanguage)));
            }
        }

        public Document(string fileName,
            CultureInfo targetLanguage,
            DateTimeOffset time,
            IUser user,
            string targetFileName,
            DocTransFormality formality,
            string termbaseId)
        {
            FileName = fileName;
            TargetLanguage = targetLanguage;
            Time = time;
            User = user;
            TargetFileName = targetFileName;
            Formality = formality;
            TermbaseId = termbaseId;
        }

        public static string GetExtension(string path) => FileExtensions.GetExtension(path);

        public long? GetSizeBytes() => File.Exists(FileName) ? new FileInfo(FileName).Length : null;

        public string GetSizeBytesForDisplay() => GetSizeBytes() switch
        {
            null => null,
            < 1024 * 1024 and var bytes => $"{bytes / 1024.0:0.#} KB",
            var bytes => $"{bytes / (1024.0 * 1024.0):0.#} MB"
        };

        public int GetMaxAllowedFileSizeForUploadMiB(bool forPro) => Extension.GetMaxAllowedFileSizeForUploadMiB(forPro);
    }
}

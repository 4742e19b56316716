using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeepL.Models.DocumentTranslation.Formality;

namespace DeepL.Models.DocumentTranslation
{
    public interface ISavedDocumentTranslationsHandling
    {
        Task<IEnumerable<Document>> LoadSavedDocumentsAsync();
        Task SaveDocumentsAsync(IEnumerable<Document> documents);
    }

    // The list of translated documents as one JSON file in the data folder.
    internal class SavedDocumentTranslationsHandling : ISavedDocumentTranslationsHandling
    {
        private readonly string path;

        public SavedDocumentTranslationsHandling(string dataFolder)
        {
            path = Path.Combine(dataFolder, "documents.json");
        }

        public async Task<IEnumerable<Document>> LoadSavedDocumentsAsync()
        {
            if (!File.Exists(path))
            {
                return Array.Empty<Document>();
            }

            await using var stream = File.OpenRead(path);
            var savedDocuments = await JsonSerializer.DeserializeAsync<SavedDocument[]>(stream).ConfigureAwait(false);
            return savedDocuments.Select(savedDocument => savedDocument.ToDocument()).ToList();
        }

        public async Task SaveDocumentsAsync(IEnumerable<Document> documents)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            await using var stream = File.Create(path);
            await JsonSerializer.SerializeAsync(stream, documents.Select(SavedDocument.From).ToArray()).ConfigureAwait(false);
        }

        private sealed record SavedDocument(
            string FileName,
            string TargetLanguage,
            DateTimeOffset Time,
            string TargetFileName,
            DocTransFormality Formality,
            string TermbaseId,
            DocumentStatus Status)
        {
            public static SavedDocument From(Document document) => new SavedDocument(document.FileName,
                document.TargetLanguage.Name,
                document.Time,
                document.TargetFileName,
                document.Formality,
                document.TermbaseId,
                document.Status);

            public Document ToDocument() => new Document(FileName,
                CultureInfo.GetCultureInfo(TargetLanguage),
                Time,
                null,
                TargetFileName,
                Formality,
                TermbaseId) { Status = Status };
        }
    }
}

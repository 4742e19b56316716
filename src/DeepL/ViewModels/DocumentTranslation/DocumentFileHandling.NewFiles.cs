/*
 * Filters incoming file paths down to supported ones that pass the size check, then publishes one
 * message for them on events: an OcrPdfFile for a single path, or a DocumentTranslateFile for all
 * allowed paths.
 */
using System.Linq;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Utilities.FileSystem;
using DeepL.ViewModels.Messages;

namespace DeepL.ViewModels.DocumentTranslation
{
    public partial class DocumentFileHandling
    {
        private void ReactToNewFiles(string[] filepaths)
        {
            // Keeps the input order, and unsupported paths are dropped before the size check sees
            // them.
            var supportedFiles = filepaths.Where(IsFileDocumentTranslationSupported).ToList();
            var (canContinue, allowedFiles) = CheckForTooBigFiles(supportedFiles, loginFacade.CurrentUser.IsLoggedIn);
            if (canContinue)
            {
                events.Publish(new OcrPdfFile(allowedFiles[0]));
                return;
            }

            if (allowedFiles.Count == 1 && FileExtensions.GetExtension(allowedFiles[0]) == ".pdf")
            {
                switch (DeterminePdfTranslateStrategy())
                {
                    case PdfTranslateStrategy.OcrThenDocumentTranslate:
                        events.Publish(new OcrPdfFile(allowedFiles[0]));
                        return;
                    // Publishes nothing and returns, so the path is not forwarded to document
                    // translation either.
                    case PdfTranslateStrategy.FirstAskThenUse:
                        return;
                }
            }

            // Reached when the single-PDF branch did not apply or the strategy matched neither
            // case above. An empty list publishes nothing.
            if (allowedFiles.Any())
            {
                events.Publish(new DocumentTranslateFile(allowedFiles.ToArray()));
            }
        }
    }
}

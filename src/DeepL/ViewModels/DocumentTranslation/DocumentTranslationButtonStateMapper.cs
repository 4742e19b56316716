/*
 * Maps a document's status to the single action button shown for it. Documents still in progress
 * get Cancel, finished ones get Open, and failed ones get Remove, Ok or Retry depending on the
 * error kind. A failed document with no error, or with an unlisted kind such as
 * TranslationLanguageNotSupported, falls through to Retry. Any status not listed gets Remove.
 */
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;

namespace DeepL.ViewModels.DocumentTranslation
{
    internal class DocumentTranslationButtonStateMapper : IDocumentTranslationButtonStateMapper
    {
        public DocumentTranslationButtonState Map(Document document)
        {
            return document.Status.Status switch
            {
                Status.Init => DocumentTranslationButtonState.Cancel,
                Status.Uploaded => DocumentTranslationButtonState.Cancel,
                Status.Queued => DocumentTranslationButtonState.Cancel,
                Status.Translating => DocumentTranslationButtonState.Cancel,
                Status.Done => DocumentTranslationButtonState.Open,
                Status.Failed => document.Status.DocumentError?.Kind switch
                {
                    DocumentErrorKind.FileTooLarge => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.FileReadingFailed => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.QuotaExceeded => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.TooManyRequestsFailure => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.TranslationFailure => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.QueuingFailure => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.TooManyRequestsQuota => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.TextExtractionFailed => DocumentTranslationButtonState.Remove,
                    DocumentErrorKind.TooManyRequestsQuotaLight => DocumentTranslationButtonState.Ok,
                    DocumentErrorKind.LanguageDetectionFailed => DocumentTranslationButtonState.Ok,
                    DocumentErrorKind.TooManyTextsInFile => DocumentTranslationButtonState.Ok,
                    DocumentErrorKind.GlossaryNotCompatible => DocumentTranslationButtonState.Ok,
                    DocumentErrorKind.UnexpectedSourceLanguage => DocumentTranslationButtonState.Ok,
                    DocumentErrorKind.TooManyChunks => DocumentTranslationButtonState.Remove,
                    _ => DocumentTranslationButtonState.Retry
                },
                Status.Removed => DocumentTranslationButtonState.Remove,
                Status.Disabled => DocumentTranslationButtonState.Remove,
                Status.Cancelling => DocumentTranslationButtonState.Cancel,
                Status.Cancelled => DocumentTranslationButtonState.Cancel,
                _ => DocumentTranslationButtonState.Remove
            };
        }
    }
}

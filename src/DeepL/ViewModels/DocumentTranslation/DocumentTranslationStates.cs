/*
 * Lists the progress and button states a document row can show, and declares three mappers that
 * derive a progress state, a button state and an error text from one Document.
 */
using DeepL.Models.DocumentTranslation;

namespace DeepL.ViewModels.DocumentTranslation
{
    public enum DocumentTranslationProgressState
    {
        Pending,
        Translating,
        Done,
        Failed,
        Cancelled
    }

    public enum DocumentTranslationButtonState
    {
        Open,
        Cancel,
        Retry,
        Remove,
        Ok
    }

    public interface IDocumentTranslationProgressStateMapper
    {
        DocumentTranslationProgressState Map(Document document);
    }

    public interface IDocumentTranslationButtonStateMapper
    {
        DocumentTranslationButtonState Map(Document document);
    }

    public interface IDocumentTranslationErrorMessageMapper
    {
        string Map(Document document);
    }
}

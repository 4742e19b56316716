using System.Collections.Generic;
using DeepL.Models.DocumentTranslation.Pdf;

namespace DeepL.ViewModels.Dialogs.Display
{
    public interface IDisplayExternalSites
    {
        void ShowProSite(string callToAction);
        void ShowSalesSite();
        void ShowPrivacyPolicy();
        void ShowTranslationSettings();
    }

    public interface IChooseFileDialogFactory
    {
        IChooseFileDialog Create(IEnumerable<string> extensions);
    }

    public interface IChooseFileDialog
    {
        string[] ShowWithMultiSelection();
    }

    public interface IDisplayWritableFolderDialog
    {
        enum AskFirst
        {
            Yes,
            No
        }

        string Show(AskFirst askFirst, string initialFolder = null);
    }

    public enum FileTooLargeAnswer
    {
        Close,
        LearnMore,
        ExtractText
    }

    public interface IDisplayFileTooLargeView
    {
        FileTooLargeAnswer ShowPdf(bool isLoggedIn);
        FileTooLargeAnswer ShowGeneric();
    }

    public interface IDisplayDocumentQuotaReachedView
    {
        void Show(long remainingTranslations);
    }

    public interface IDisplayPdfTranslateStrategyChoice
    {
        PdfTranslateStrategyChoiceResponse Show();
    }
}

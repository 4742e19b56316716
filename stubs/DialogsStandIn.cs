// Stand-in for the desktop's WPF dialogs and the browser: each dialog answers what the caller set and records in
// Asked what it was asked. Where the first commit has a dialog's view model, it is created as the real dialog would.
using System;
using System.Collections.Generic;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.DocumentTranslation.Quota;

namespace DeepL.Stubs
{
    public class DialogsStandIn : IChooseFileDialogFactory, IChooseFileDialog, IDisplayWritableFolderDialog, IDisplayFileTooLargeView,
        IDisplayDocumentQuotaReachedView, IDisplayPdfTranslateStrategyChoice, IDisplayPdfNotice, IDisplayExternalSites
    {
        private readonly Func<IFileTooLargeViewModel> fileTooLargeViewModelFactory;
        private readonly Func<long, DocumentQuotaReachedViewModel> documentQuotaReachedViewModelFactory;
        private readonly Func<PdfTranslateStrategyChoiceViewModel> pdfTranslateStrategyChoiceViewModelFactory;

        public List<string> Asked { get; } = new List<string>();

        public string[] ChosenFiles { get; set; } = Array.Empty<string>();
        public string ChosenFolder { get; set; }
        public FileTooLargeAnswer FileTooLargeAnswer { get; set; }
        public PdfTranslateStrategyChoiceResponse PdfTranslateStrategyAnswer { get; set; }
        public bool SavePdfTranslateStrategy { get; set; }
        public PdfNoticeResponse PdfNoticeAnswer { get; set; }
        public PdfSaveConfirmationResponse PdfSaveConfirmationAnswer { get; set; }
        public PdfTeamAdminRestrictionResponse PdfTeamAdminRestrictionAnswer { get; set; }
        public PdfWrittenAuthorizationRequiredResponse PdfWrittenAuthorizationRequiredAnswer { get; set; }

        public IFileTooLargeViewModel FileTooLargeView { get; private set; }
        public DocumentQuotaReachedViewModel DocumentQuotaReachedView { get; private set; }

        public DialogsStandIn(
            Func<IFileTooLargeViewModel> fileTooLargeViewModelFactory,
            Func<long, DocumentQuotaReachedViewModel> documentQuotaReachedViewModelFactory,
            Func<PdfTranslateStrategyChoiceViewModel> pdfTranslateStrategyChoiceViewModelFactory)
        {
            this.fileTooLargeViewModelFactory = fileTooLargeViewModelFactory;
            this.documentQuotaReachedViewModelFactory = documentQuotaReachedViewModelFactory;
            this.pdfTranslateStrategyChoiceViewModelFactory = pdfTranslateStrategyChoiceViewModelFactory;
        }

        public IChooseFileDialog Create(IEnumerable<string> extensions)
        {
            Asked.Add($"ChooseFile {string.Join(" ", extensions)}");
            return this;
        }

        /// <summary>
        /// No dialog opens: this returns ChosenFiles, whatever extensions were passed to Create.
        /// </summary>
        public string[] ShowWithMultiSelection() => ChosenFiles;

        public string Show(IDisplayWritableFolderDialog.AskFirst askFirst, string initialFolder = null)
        {
            Asked.Add($"WritableFolder {askFirst} {initialFolder}");
            return ChosenFolder;
        }

        public FileTooLargeAnswer ShowPdf(bool isLoggedIn) => ShowFileTooLarge($"FileTooLargePdf {isLoggedIn}");

        public FileTooLargeAnswer ShowGeneric() => ShowFileTooLarge("FileTooLargeGeneric");

        /// <summary>
        /// Shows nothing. It only records the count and builds the view model, which is kept in
        /// DocumentQuotaReachedView for tests to use.
        /// </summary>
        public void Show(long remainingTranslations)
        {
            Asked.Add($"DocumentQuotaReached {remainingTranslations}");
            DocumentQuotaReachedView = documentQuotaReachedViewModelFactory(remainingTranslations);
        }

        /// <summary>
        /// Instead of waiting for a click, this runs the view model's command for
        /// PdfTranslateStrategyAnswer, with any other answer running Cancel. It returns the
        /// response that command left on the view model.
        /// </summary>
        public PdfTranslateStrategyChoiceResponse Show()
        {
            Asked.Add("PdfTranslateStrategyChoice");
            var choice = pdfTranslateStrategyChoiceViewModelFactory();
            choice.IsSavePreference = SavePdfTranslateStrategy;
            var command = PdfTranslateStrategyAnswer switch
            {
                PdfTranslateStrategyChoiceResponse.Ocr => choice.OcrCommand,
                PdfTranslateStrategyChoiceResponse.DocumentTranslate => choice.DocumentTranslateCommand,
                _ => choice.CancelCommand
            };
            command.Execute(null);
            return choice.ChoiceResponse;
        }

        public PdfNoticeResponse ShowDataPrivacyNotice() => Answer("PdfDataPrivacyNotice", PdfNoticeAnswer);

        public PdfSaveConfirmationResponse ShowSaveConfirmation() => Answer("PdfSaveConfirmation", PdfSaveConfirmationAnswer);

        public PdfTeamAdminRestrictionResponse ShowPdfTeamAdminRestrictionNotice() => Answer("PdfTeamAdminRestrictionNotice", PdfTeamAdminRestrictionAnswer);

        public void ShowPdfTeamRestrictionNotice() => Asked.Add("PdfTeamRestrictionNotice");

        public PdfWrittenAuthorizationRequiredResponse ShowPdfWrittenAuthorizationRequiredNotice() =>
            Answer("PdfWrittenAuthorizationRequiredNotice", PdfWrittenAuthorizationRequiredAnswer);

        /// <summary>
        /// Opens no browser; only the call and its callToAction are recorded.
        /// </summary>
        public void ShowProSite(string callToAction) => Asked.Add($"ProSite {callToAction}");

        public void ShowSalesSite() => Asked.Add("SalesSite");

        public void ShowPrivacyPolicy() => Asked.Add("PrivacyPolicy");

        public void ShowTranslationSettings() => Asked.Add("TranslationSettings");

        private FileTooLargeAnswer ShowFileTooLarge(string dialog)
        {
            FileTooLargeView = fileTooLargeViewModelFactory();
            return Answer(dialog, FileTooLargeAnswer);
        }

        private T Answer<T>(string dialog, T answer)
        {
            Asked.Add(dialog);
            return answer;
        }
    }
}

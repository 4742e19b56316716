/*
 * Holds shared constants: a Pro trial length in days and a popup-close grace delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Messages;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Statistics.Domain;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.FileSystem;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.Experiments;
using DeepL.ViewModels.MainWindow;
using DeepL.ViewModels.MainWindow.Display;
using DeepL.ViewModels.Messages;

namespace DeepL.ViewModels.DocumentTranslation
{
    public partial class DocumentFileHandling
    {
        /// <summary>
        /// Call-to-action identifiers passed to ShowProSite, one for the generic too-large dialog
        /// and one for the PDF dialog.
        /// </summary>
        private const string proCtaGeneral = "document-translation-size-dialog";
        private const string proCtaPdf = "document-translation-size-dialog-pdf";

        private readonly IMainWindowStateViewModel mainWindowStateViewModel;
        private readonly IEventAggregator events;
        private readonly ISupportedFileExtensions supportedFileExtensions;
        private readonly ILoginFacade loginFacade;
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private readonly IDisplayPdfTranslateStrategyChoice displayPdfTranslateStrategyChoice;
        private readonly IDisplayFileTooLargeView displayFileTooLargeView;
        private readonly IDisplayExternalSites displayExternalSites;
        private readonly IFileSystem fileSystem;
        private readonly IDna3009 dna3009;

        public DocumentFileHandling(
            IEventAggregator events,
            IMainWindowStateViewModel mainWindowStateViewModel,
            ISupportedFileExtensions supportedFileExtensions,
            IHaveMainScheduler haveMainScheduler,
            ISwitchMainWindowPage switchMainWindowPage,
            ILoginFacade loginFacade,
            IDisplayPdfTranslateStrategyChoice displayPdfTranslateStrategyChoice,
            IUserPreferencesHandling userPreferencesHandling,
            IDisplayFileTooLargeView displayFileTooLargeView,
            IDisplayExternalSites displayExternalSites,
            IFileSystem fileSystem,
            IDna3009 dna3009,
            CompositeDisposable compositeDisposable)
        {
            this.mainWindowStateViewModel = mainWindowStateViewModel;
            this.events = events;
            this.supportedFileExtensions = supportedFileExtensions;
            this.loginFacade = loginFacade;
            this.userPreferencesHandling = userPreferencesHandling;
            this.displayPdfTranslateStrategyChoice = displayPdfTranslateStrategyChoice;
            this.displayFileTooLargeView = displayFileTooLargeView;
            this.displayExternalSites = displayExternalSites;
            this.fileSystem = fileSystem;
            this.dna3009 = dna3009;

            // Dropped files and explicit translate requests share one path, and the active-user
            // check is read on each event, so files that arrive while the user is inactive are
            // discarded rather than queued.
            events.Observe<FileDropped>()
                .Select(drop => drop.Filepaths)
                .Merge(events.Observe<TranslateFile>().Select(translate => translate.Filepaths))
                .Where(_ => loginFacade.CurrentUser.IsActive)
                .Subscribe(ReactToNewFiles)
                .DisposeLaterBy(compositeDisposable);

            // Page switches are moved onto the main scheduler because they change window state;
            // document requests open the Document page and OCR requests open the Text page.
            events.Observe<DocumentTranslateFile>()
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ => switchMainWindowPage.SwitchPage(MainWindowPage.Document))
                .DisposeLaterBy(compositeDisposable);

            events.Observe<OcrPdfFile>()
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ => switchMainWindowPage.SwitchPage(MainWindowPage.Text))
                .DisposeLaterBy(compositeDisposable);

            // Each PDF path counts separately, so a drop of two PDFs publishes two statistics. The
            // suffix test is case-sensitive, and unlike the translation path it runs whatever the
            // login state.
            events.Observe<FileDropped>()
                .SelectMany(fileDrop => fileDrop.Filepaths)   // flatten IEnumerable<IEnumerable<string>> into IEnumerable<string>
                .Where(filepath => filepath.EndsWith(".pdf"))
                .Subscribe(
                    _ =>
                    {
                        // Any tab other than Text, Document or ScanPdf is reported as the tray
                        // view.
                        var viewOpenedKind = mainWindowStateViewModel.SelectedTab switch
                        {
                            MainWindowTab.Text => ViewOpenedKind.WindowText,
                            MainWindowTab.Document => ViewOpenedKind.WindowDocument,
                            MainWindowTab.ScanPdf => ViewOpenedKind.Ocr,
                            _ => ViewOpenedKind.Tray,
                        };
                        events.Publish(new PdfFileDroppedStatistic(viewOpenedKind));
                    })
                .DisposeLaterBy(compositeDisposable);
        }

        /// <summary>
        /// Returns canContinue true only when a single PDF was too big and the user chose
        /// ExtractText; allowedFiles lists what may proceed. For example, a guest dropping a.docx
        /// (too big) with b.txt sees the generic dialog and gets allowedFiles = [b.txt] with
        /// canContinue false, while a logged-in user with the same files gets both back and sees no
        /// dialog.
        /// </summary>
        private (bool canContinue, IList<string> allowedFiles) CheckForTooBigFiles(IList<string> filesToCheck, bool isLoggedIn)
        {
            // A lone PDF gets the PDF-specific dialog, which offers text extraction; any other
            // selection, including several PDFs, goes to the generic branch.
            var pdfSelectedOnly = filesToCheck.Count == 1 && FileExtensions.GetExtension(filesToCheck[0]) == ".pdf";
            var tooBigFiles = DetermineTooBigFiles(filesToCheck, isLoggedIn);
            var stillAllowedFiles = false;
            var allowedFiles = new List<string>();

            if (tooBigFiles.Any())
            {
                if (!isLoggedIn)
                {
                    if (pdfSelectedOnly)
                    {
                        var result = displayFileTooLargeView.ShowPdf(isLoggedIn);
                        if (result == FileTooLargeAnswer.LearnMore)
                        {
                            // Choosing LearnMore leaves allowedFiles empty, so the oversized PDF
                            // is dropped.
                            displayExternalSites.ShowProSite(proCtaPdf);
                        }
                        else if (result == FileTooLargeAnswer.ExtractText)
                        {
                            stillAllowedFiles = true;
                            allowedFiles.AddRange(filesToCheck);
                        }
                    }
                    else  // generic file(s)
                    {
                        var result = displayFileTooLargeView.ShowGeneric();
                        if (result == FileTooLargeAnswer.LearnMore)
                        {
                            displayExternalSites.ShowProSite(proCtaGeneral);
                        }

                        // Whatever the answer, oversized files are removed and the rest are kept.
                        allowedFiles.AddRange(filesToCheck.Except(tooBigFiles));
                    }
                }
                else  // logged in
                {
                    if (pdfSelectedOnly)
                    {
                        // Logged-in users are not offered the Pro site; any answer other than
                        // ExtractText leaves allowedFiles empty.
                        var result = displayFileTooLargeView.ShowPdf(isLoggedIn);
                        if (result == FileTooLargeAnswer.ExtractText)
                        {
                            stillAllowedFiles = true;
                            allowedFiles.AddRange(filesToCheck);
                        }
                    }
                    else
                    {
                        // Several files from a logged-in user pass through unchanged even if some
                        // exceed the limit, and no dialog is shown.
                        allowedFiles.AddRange(filesToCheck);
                    }
                }
            }
            else  // no too big files
            {
                allowedFiles.AddRange(filesToCheck);
            }

            return (stillAllowedFiles, allowedFiles);
        }

        /// <summary>
        /// Ask and FirstAskThenUse both prompt each time this runs, and the choice is returned
        /// without being written back to preferences here. A dismissed or unrecognised response
        /// yields FirstAskThenUse, which the caller receives as the result instead of a concrete
        /// flow.
        /// </summary>
        private PdfTranslateStrategy DeterminePdfTranslateStrategy()
        {
            var strategy = userPreferencesHandling.PdfTranslateStrategy;
            if (strategy == PdfTranslateStrategy.Ask || strategy == PdfTranslateStrategy.FirstAskThenUse)
            {
                var decision = displayPdfTranslateStrategyChoice.Show() switch
                {
                    PdfTranslateStrategyChoiceResponse.Ocr => PdfTranslateStrategy.UsePdfOcrTranslation,
                    PdfTranslateStrategyChoiceResponse.DocumentTranslate => PdfTranslateStrategy.UseDocumentTranslationFlow,
                    _ => PdfTranslateStrategy.FirstAskThenUse,
                };
                return decision;
            }

            // Any other stored strategy is used without prompting.
            return userPreferencesHandling.PdfTranslateStrategy;
        }

        /// <summary>
        /// Limits come per extension in MiB and are converted to bytes, so a 10 MiB limit gives 10
        /// × 1024 × 1024 = 10,485,760 bytes. The comparison is strict, so a file exactly at the
        /// limit is not too big. Each file's size is read from the file system once.
        /// </summary>
        private IList<string> DetermineTooBigFiles(IEnumerable<string> files, bool isLoggedIn)
        {
            return files
                   .Select(file => (file, extension: FileExtensions.GetExtension(file)))
                   .Select(fileWithExtension => (fileWithExtension, maxSizeInBytes: fileWithExtension.extension.GetMaxAllowedFileSizeForUploadMiB(isLoggedIn) * 1024 * 1024))
                   .Select(fileWithLimit => (fileWithLimit, currentSizeBytes: fileSystem.DetermineFileSizeBytes(fileWithLimit.fileWithExtension.file)))
                   .Where(fileWithSize => fileWithSize.currentSizeBytes > fileWithSize.fileWithLimit.maxSizeInBytes)
                   .Select(fileWithSize => fileWithSize.fileWithLimit.fileWithExtension.file)
                   .ToList();
        }

        /// <summary>
        /// Passes the current login state so the support check can take it into account.
        /// </summary>
        private bool IsFileDocumentTranslationSupported(string filename)
        {
            return supportedFileExtensions.IsFileDocumentTranslationSupported(filename, loginFacade.CurrentUser.IsLoggedIn);
        }
    }
}

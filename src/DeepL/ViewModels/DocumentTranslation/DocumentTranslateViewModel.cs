/*
 * Drives the document-translation screen: it mirrors the scheduler's documents as view models,
 * turns pending files into translation jobs, and handles the per-document open, cancel, retry and
 * remove actions. The constructor sets up every reactive subscription, collects them in one
 * disposable group and then starts loading saved documents from a background scheduler.
 * StartTranslation reads the save-folder preference, the selected language, the formality and the
 * glossary, and hands new documents to the scheduler. Only the documents the scheduler accepts
 * leave the pending list. Nearly every user action publishes a statistic event. Dispose saves the
 * scheduler's documents before it tears down the subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using DynamicData;
using DynamicData.Binding;

using DeepL.ViewModels.DocumentTranslation.Formality;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.Models.Account;
using DeepL.ViewModels.Experiments;
using DeepL.Utilities;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.FileSystem;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Process;
using DeepL.Utilities.Scheduling;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.ViewModels.Helper;
using DeepL.Models.DocumentTranslation.Messages;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Statistics.Domain;
using static DeepL.Models.DocumentTranslation.DocumentErrorKind;

namespace DeepL.ViewModels.DocumentTranslation
{
    internal sealed class DocumentTranslateViewModel : ViewModelBase, IDocumentTranslateViewModel, IDisposable
    {
        /// <summary>
        /// Passed to ShowProSite, so the two banner commands open the same site with a different
        /// call-to-action value.
        /// </summary>
        private const string callToActionProBanner = "document-translation";
        private const string callToActionUpgradeBanner = "document-translation-upgrade";
        private readonly IEventAggregator events;
        private readonly IHaveMainScheduler haveMainScheduler;
        private readonly IHaveBackgroundScheduler haveBackgroundScheduler;
        private readonly IDateTimeOffsetSource dateTime;
        private readonly ILoginFacade loginFacade;
        private readonly IDocumentScheduler documentScheduler;
        private readonly IDisplayWritableFolderDialog displayWritableFolderDialog;
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private readonly ISavedDocumentTranslationsHandling savedDocumentTranslationsHandling;
        private readonly ILogger logger;
        private readonly IDna3105 dna3105;
        private readonly IFormalitiesViewModel formalitiesViewModel;
        private readonly ISelectedTargetLanguageViewModel selectedTargetLanguageViewModel;
        private readonly IPendingFilesViewModel pendingFilesViewModel;
        private readonly IGlossariesViewModel glossariesViewModel;
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// Holds every subscription made in the constructor and in LoadSavedDocuments, and Dispose
        /// releases them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private bool isLoggedIn;
        private bool isLoading;

        public ReadOnlyObservableCollection<DocumentViewModel> Documents { get; }
        public int TryDeepLProDays => Constants.TryDeepLProDays;
        public ICommand TranslateCommand { get; }
        public ICommand TryDeepLProCommand { get; }
        public ICommand UpgradeDeepLProSubscriptionCommand { get; }
        public ICommand OpenDocumentCommand { get; }
        public ICommand CancelDocumentTranslationCommand { get; }
        public ICommand RetryDocumentCommand { get; }
        public ICommand RemoveDocumentCommand { get; }
        public bool IsLoggedIn
        {
            get => isLoggedIn;
            private set
            {
                // The banner and title flags are computed from IsLoggedIn, so they are only
                // re-announced when the value actually changes.
                if (SetAndRaisePropertyChanged(ref isLoggedIn, value))
                {
                    RaisePropertyChanged(nameof(ShowTryProBanner));
                    RaisePropertyChanged(nameof(ShowTranslatedDocumentsTitle));
                }
            }
        }
        public bool ShowTranslatedDocumentsTitle => IsLoggedIn || Documents.Any();
        /// <summary>
        /// The trial banner shows only to a logged-out user who already has at least one document
        /// in the list.
        /// </summary>
        public bool ShowTryProBanner => IsLoggedIn.Not() && Documents.Any();

        public bool IsLoading
        {
            get => isLoading;
            private set => SetAndRaisePropertyChanged(ref isLoading, value);
        }

        public bool ShowFormalityAndGlossarySelection => dna3105.ShowSelectionOfFormalityAndGlossary;

        public DocumentTranslateViewModel(
            IEventAggregator events,
            IHaveMainScheduler haveMainScheduler,
            IHaveBackgroundScheduler haveBackgroundScheduler,
            IDateTimeOffsetSource dateTime,
            ILoginFacade loginFacade,
            IDocumentScheduler documentScheduler,
            IDisplayWritableFolderDialog displayWritableFolderDialog,
            Func<Document, DocumentViewModel> documentViewModelFactory,
            IUserPreferencesHandling userPreferencesHandling,
            ISavedDocumentTranslationsHandling savedDocumentTranslationsHandling,
            IDisplayExternalSites displayExternalSites,
            IGlossariesViewModel glossariesViewModel,
            ISelectedTargetLanguageViewModel selectedTargetLanguageViewModel,
            ILogger logger,
            IDna3105 dna3105,
            IFormalitiesViewModel formalitiesViewModel,
            IPendingFilesViewModel pendingFilesViewModel,
            IFileSystem fileSystem)
        {
            this.events = events;
            this.haveMainScheduler = haveMainScheduler;
            this.haveBackgroundScheduler = haveBackgroundScheduler;
            this.dateTime = dateTime;
            this.loginFacade = loginFacade;
            this.documentScheduler = documentScheduler;
            this.displayWritableFolderDialog = displayWritableFolderDialog;
            this.userPreferencesHandling = userPreferencesHandling;
            this.savedDocumentTranslationsHandling = savedDocumentTranslationsHandling;
            this.logger = logger;
            this.glossariesViewModel = glossariesViewModel;
            this.dna3105 = dna3105;
            this.formalitiesViewModel = formalitiesViewModel;
            this.selectedTargetLanguageViewModel = selectedTargetLanguageViewModel;
            this.pendingFilesViewModel = pendingFilesViewModel;
            this.fileSystem = fileSystem;

            // Wraps each scheduler Document in a DocumentViewModel through the factory and keeps
            // the bound read-only collection in step with adds and removes. Any change re-raises
            // the two flags that depend on Documents.Any().
            documentScheduler
                .Documents
                .ToObservableChangeSet()
                .Transform(documentViewModelFactory.Invoke)
                .Bind(out var documents)
                .Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(ShowTranslatedDocumentsTitle));
                    RaisePropertyChanged(nameof(ShowTryProBanner));
                })
                .DisposeLaterBy(disposables);

            Documents = documents;

            UpgradeDeepLProSubscriptionCommand = new SimpleCommand(() =>
            {
                events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.UpgradeSubscriptionClicked,
                    ViewOpenedKind.MainWindow));

                displayExternalSites.ShowProSite(callToActionUpgradeBanner);
            });

            TryDeepLProCommand = new SimpleCommand(() =>
            {
                events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.TryProClicked,
                    ViewOpenedKind.MainWindow));

                displayExternalSites.ShowProSite(callToActionProBanner);
            });

            TranslateCommand = new SimpleCommand(async () => await StartTranslation());
            OpenDocumentCommand = new SimpleCommand<DocumentViewModel>(OnOpenDocument);
            CancelDocumentTranslationCommand = new SimpleCommand<DocumentViewModel>(OnCancelDocumentTranslation);
            RetryDocumentCommand = new SimpleCommand<DocumentViewModel>(OnRetryDocument);
            RemoveDocumentCommand = new SimpleCommand<DocumentViewModel>(OnRemoveDocument);

            // User changes are moved to the main scheduler before IsLoggedIn is set, because its
            // setter raises property changes for bound UI.
            loginFacade.ObserveUserChanges
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(u => IsLoggedIn = u.IsLoggedIn)
                .DisposeLaterBy(disposables);

            // Turns each completed translation into a success statistic carrying size, character
            // count, elapsed time and formality. The error kind is null because the outcome
            // succeeded.
            events.Observe<DocumentTranslationCompleted>()
                .Subscribe(x =>
                {
                    var fileExtension = x.Document.Extension;
                    var targetLanguage = x.Document.TargetLanguage;
                    var data = new DocumentTranslationStatisticData(
                        fileExtension,
                        targetLanguage,
                        errorKind: null,
                        fileSize: x.Document.GetSizeBytes(),
                        translatedCharacters: x.TranslatedCharacterCount,
                        elapsedTranslationTimeMillis: x.ElapsedTranslationTimeMillis,
                        formality: x.Document.Formality.ToStatisticFormality());
                    var stats = new DocumentTranslationStatistic(DocumentTranslationStatisticKind.OutcomeSuccess,
                        ViewOpenedKind.MainWindow, data);
                    events.Publish(stats);
                })
                .DisposeLaterBy(disposables);

            // Runs last, after Documents and every subscription exist, so the loaded documents
            // flow through the transform above.
            LoadSavedDocuments();
        }

        /// <summary>
        /// True only for a failed document whose error kind is TranslationLanguageNotSupported. A
        /// failed status with a null error never matches.
        /// </summary>
        private bool DocumentHasInvalidTargetLanguage(DocumentViewModel document)
        {
            return document.Status.Status == Status.Failed &&
                   document.Status.DocumentError is { } documentError &&
                   documentError.Kind == TranslationLanguageNotSupported;
        }

        /// <summary>
        /// Retry always drops the old entry from the scheduler first. A document that failed on an
        /// unsupported target language goes back to the pending files, so a new language can be
        /// chosen before translating. Any other document is re-added to the scheduler as it is.
        /// </summary>
        private void OnRetryDocument(DocumentViewModel document)
        {
            events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.RetryTranslationClicked,
                ViewOpenedKind.MainWindow,
                new DocumentTranslationStatisticData(
                    fileExtension: document.Extension,
                    language: document.TargetLanguage,
                    errorKind: null,
                    fileSize: null,
                    translatedCharacters: null,
                    elapsedTranslationTimeMillis: null,
                    formality: null)));

            document.RemoveFromScheduler(documentScheduler);

            if (DocumentHasInvalidTargetLanguage(document))
            {
                pendingFilesViewModel.AddPendingFile(document.FileName);
            }
            else
            {
                document.AddToScheduler(documentScheduler);
            }
        }

        /// <summary>
        /// Publishes the statistic and then takes the document out of the scheduler. The Documents
        /// collection drops its view model through the binding.
        /// </summary>
        private void OnRemoveDocument(DocumentViewModel document)
        {
            events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.RemoveTranslationClicked,
                ViewOpenedKind.MainWindow,
                new DocumentTranslationStatisticData(
                    fileExtension: document.Extension,
                    language: document.TargetLanguage,
                    errorKind: null,
                    fileSize: null,
                    translatedCharacters: null,
                    elapsedTranslationTimeMillis: null,
                    formality: null)));

            document.RemoveFromScheduler(documentScheduler);
        }

        /// <summary>
        /// Cancelling goes through the scheduler rather than changing the status here. The mapper
        /// keeps showing the Cancel button for the Cancelling and Cancelled states.
        /// </summary>
        private void OnCancelDocumentTranslation(DocumentViewModel document)
        {
            events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.AbortTranslationClicked,
                ViewOpenedKind.MainWindow,
                new DocumentTranslationStatisticData(
                    fileExtension: document.Extension,
                    language: document.TargetLanguage,
                    errorKind: null,
                    fileSize: null,
                    translatedCharacters: null,
                    elapsedTranslationTimeMillis: null,
                    formality: null)));

            document.CancelFromScheduler(documentScheduler);
        }

        private void OnOpenDocument(DocumentViewModel document)
        {
            events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.OpenTranslationClicked,
                ViewOpenedKind.MainWindow));

            // Opens the translated output file, not the source. If the file has been moved or
            // deleted, the status becomes Failed with FileReadingFailed, and the button mapper
            // turns that into a Remove button.
            var filePath = document.TargetFileName;
            if (fileSystem.IsFileExists(filePath))
            {
                ProcessHelper.OpenFile(filePath);
            }
            else
            {
                document.Status = DocumentStatuses.Failed(
                    errorMessage: string.Empty,
                    details: string.Empty,
                    kind: FileReadingFailed,
                    errorCode: null);
            }
        }

        private async Task StartTranslation()
        {
            // Snapshots the pending files, because RemovePendingFile changes that collection
            // further down while the accepted documents are being handled.
            var pendingFileViewModels = pendingFilesViewModel.PendingFiles.ToArray();
            var targetFolderSelectionStrategy = userPreferencesHandling.DocTransSaveFolderStrategy;
            // Stays empty for SameDirecty, where each output goes next to its own source file.
            var selectedTargetFolder = string.Empty;
            if (targetFolderSelectionStrategy != DocTransSaveFolderStrategy.SameDirecty)
            {
                selectedTargetFolder = DetermineUserSelectedTargetFolder(targetFolderSelectionStrategy);
                // If user cancels the folder selection, we do not start the translation
                if (string.IsNullOrEmpty(selectedTargetFolder))
                {
                    return;
                }
            }

            var targetLanguage = selectedTargetLanguageViewModel.SelectedLanguage.CultureInfo;
            // Formality is sent only when a user is logged in and the language supports it.
            // Otherwise Default is used, for example for a logged-out user or a language without
            // formality levels.
            var formality = (loginFacade.CurrentUser.IsLoggedIn && selectedTargetLanguageViewModel.SelectedLanguage.IsSupportingFormality)
                    ? formalitiesViewModel.SelectedFormality
                    : DocTransFormalityViewModel.Default;

            // Keyed by the new Document, so the documents the scheduler returns can be traced back
            // to their pending-file entries.
            var docs = new Dictionary<Document, PendingFileViewModel>();
            foreach (var pendingFileViewModel in pendingFileViewModels)
            {

                var directory = targetFolderSelectionStrategy == DocTransSaveFolderStrategy.SameDirecty
                    ? pendingFileViewModel.Directory
                    : selectedTargetFolder;
                // The output name is chosen from the target directory, the source name and the
                // target language. It is meant to be a file name not yet in use, so an earlier
                // translation is not overwritten.
                var fileName = DocumentTranslationHelper.DetermineUnusedFileName(fileSystem, directory, pendingFileViewModel.FullFilename, targetLanguage);
                var document = new Document(
                    pendingFileViewModel.FullFilename,
                    targetLanguage,
                    dateTime?.UtcNow ?? DateTimeOffset.Now,
                    loginFacade.CurrentUser,
                    fileName,
                    formality.ToModel(),
                    glossariesViewModel.SelectedGlossary?.TermbaseId
                    );
                docs.Add(document, pendingFileViewModel);
            }
            // The scheduler may accept fewer documents than it was given. Only the accepted ones
            // leave the pending list, and the rest stay there for another attempt.
            var addedDocuments = await documentScheduler.AddDocuments(docs.Keys);
            foreach (var addedDocument in addedDocuments)
            {
                if (docs.TryGetValue(addedDocument, out var pendingFileViewModel))
                {
                    pendingFilesViewModel.RemovePendingFile(pendingFileViewModel);
                }
            }

            // Statistics cover only the accepted documents.
            SendDocumentTranslationStatistics(addedDocuments);
        }

        private void SendDocumentTranslationStatistics(IList<Document> addedDocuments)
        {
            // When nothing was accepted, no events are published, not even the amount event.
            if (addedDocuments.Any())
            {
                // Publishes one Translate event per document, then one amount event with the
                // total. For example, three accepted files give three Translate events and one
                // amount event with the count 3.
                foreach (var addedDocument in addedDocuments)
                {
                    events.Publish(new DocumentTranslationStatistic(
                        DocumentTranslationStatisticKind.Translate,
                        ViewOpenedKind.MainWindow,
                        new DocumentTranslationStatisticData(
                            fileExtension: addedDocument.Extension,
                            language: addedDocument.TargetLanguage,
                            errorKind: null,
                            fileSize: addedDocument.GetSizeBytes(),
                            translatedCharacters: null,
                            elapsedTranslationTimeMillis: null,
                            formality: addedDocument.Formality.ToStatisticFormality(),
                            glossaryChoice: DetermineGlossaryChoice()
                        )));
                }

                events.Publish(new DocumentTranslationAmountStatistic(
                    ViewOpenedKind.MainWindow,
                    addedDocuments.Count));
            }
        }

        /// <summary>
        /// Returns Selected when a glossary is chosen. With none chosen, it returns None when
        /// glossaries exist and NotLoaded when there are none. The same value is computed for every
        /// document in a batch.
        /// </summary>
        private DocumentTranslationGlossaryChoice? DetermineGlossaryChoice()
        {
            return glossariesViewModel.SelectedGlossary == null
                ? glossariesViewModel.HasGlossaries
                    ? DocumentTranslationGlossaryChoice.None
                    : DocumentTranslationGlossaryChoice.NotLoaded
                : DocumentTranslationGlossaryChoice.Selected;
        }

        private string DetermineUserSelectedTargetFolder(DocTransSaveFolderStrategy targetFolderSelectionStrategy)
        {
            switch(targetFolderSelectionStrategy)
            {
                // Shows the folder dialog on every translation. Cancelling the dialog returns an
                // empty value, which stops StartTranslation.
                case DocTransSaveFolderStrategy.AskEverytime:
                    return displayWritableFolderDialog.Show(IDisplayWritableFolderDialog.AskFirst.Yes);
                case DocTransSaveFolderStrategy.AskOnlyNecessary:
                    var userSelectedFolder = userPreferencesHandling.DocTransSaveFolder;
                    // The saved folder is reused silently while it exists and is writable.
                    // Otherwise the dialog opens, seeded with the old folder.
                    if(! fileSystem.IsDirectoryExists(userSelectedFolder)
                        || ! fileSystem.IsDirectoryWritable(userSelectedFolder))
                    {
                        userSelectedFolder = displayWritableFolderDialog.Show(IDisplayWritableFolderDialog.AskFirst.No, userSelectedFolder);
                        // A newly picked folder is written back to the preferences, so later
                        // translations reuse it without asking. A cancelled dialog leaves the
                        // preferences as they were.
                        if (! string.IsNullOrEmpty(userSelectedFolder))
                        {
                            userPreferencesHandling.DocTransSaveFolder = userSelectedFolder;
                            userPreferencesHandling.DocTransSaveFolderStrategy = DocTransSaveFolderStrategy.AskOnlyNecessary;
                        }
                    }
                    return userSelectedFolder;
                default:
                    // Any other strategy returns empty, and StartTranslation treats that the same
                    // as a cancelled selection.
                    return string.Empty;
            }    
        }

        private void LoadSavedDocuments()
        {
            // Sets IsLoading on the main scheduler, loads the saved documents on the background
            // scheduler and inserts them on the main scheduler. Scheduler and UI state are
            // therefore only touched from the main thread.
            Observable.Start(() => IsLoading = true, haveMainScheduler.MainScheduler)
                .ObserveOn(haveBackgroundScheduler.BackgroundScheduler)
                .SelectMany(_ => savedDocumentTranslationsHandling.LoadSavedDocumentsAsync())
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(documents =>
                {
                    documentScheduler.InsertDocuments(documents);
                }, ex =>
                {
                    // On failure the error is logged and the spinner is cleared. No saved
                    // documents are inserted.
                    logger.Error("Could not load saved document translations: {Exception}", ex);
                    IsLoading = false;
                }, () =>
                {
                    // Completion also clears IsLoading, so it is reset on both the success path
                    // and the error path.
                    IsLoading = false;
                })
                .DisposeLaterBy(disposables);
        }

        private void SaveDocuments()
        {
            // Blocks until the current scheduler documents have been written. Dispose can then
            // finish the save before it returns.
            savedDocumentTranslationsHandling.SaveDocumentsAsync(documentScheduler.Documents.ToList())
                .ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            // Saving comes before the subscriptions are released, so the list written reflects the
            // scheduler's final state.
            SaveDocuments();
            disposables.Dispose();
        }
    }
}

/*
 * Keeps the list of files waiting for document translation and exposes the commands that add and
 * remove them. File paths arrive as DocumentTranslateFile events. OnAddNewPendingFiles drops empty
 * paths and checks the document quota, counting files already pending, before AddPendingFile adds
 * each existing file that is not yet listed. Choosing files through the dialog adds nothing
 * directly; it publishes TranslateFile instead. Logging out clears the list on the main scheduler.
 * Any change to the collection re-raises HasPendingFiles and IsIconsVisible. Every subscription is
 * tied to the injected compositeDisposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using DeepL.ViewModels.Experiments;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.Statistics.Domain;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.FileSystem;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation.Quota;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.Messages;
using DeepL.Utilities.Scheduling;
using System.Collections.Specialized;

namespace DeepL.ViewModels.DocumentTranslation
{
    internal class PendingFilesViewModel : ViewModelBase, IPendingFilesViewModel
    {
        private readonly IDna3198 dna3198;
        private readonly ILoginFacade loginFacade;
        private readonly ISupportedFileExtensions supportedFileExtensions;
        private readonly IEventAggregator events;
        private readonly IChooseFileDialogFactory chooseFileDialogFactory;
        private readonly IDocumentTranslateQuotaViewModel quotaViewModel;
        private readonly IDisplayDocumentQuotaReachedView displayDocumentQuotaReachedView;
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// This is the inverse of HasPendingFiles. Both are re-raised together whenever the
        /// collection changes.
        /// </summary>
        public bool IsIconsVisible => !HasPendingFiles;

        public bool ShowNewFileIcons => dna3198.ShowNewIcons;
        /// <summary>
        /// This is the only mutable store. PendingFiles wraps it read-only, so other code can
        /// change it only through AddPendingFile and RemovePendingFile.
        /// </summary>
        private readonly ObservableCollection<PendingFileViewModel> pendingFileViewModels = new ObservableCollection<PendingFileViewModel>();

        public ReadOnlyObservableCollection<PendingFileViewModel> PendingFiles { get; }
        public bool HasPendingFiles => PendingFiles.Any();
        /// <summary>
        /// Fills the drag-area text with the maximum upload size for ".docx" and a comma-separated
        /// list of extensions. Both values depend on whether the user is logged in, which is why
        /// the constructor re-raises this property on every user change.
        /// </summary>
        public string DocumentTranslationInfo => string.Format(Texts.doctrans_drag_area_text_shortSize, DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".docx", loginFacade.CurrentUser.IsLoggedIn), string.Join(", ", supportedFileExtensions.GetExtensions(loginFacade.CurrentUser.IsLoggedIn).ToArray()));

        public ICommand RemovePendingFileCommand { get; }
        public ICommand ChooseFileCommand { get; }

        public PendingFilesViewModel(
            ILoginFacade loginFacade,
            ISupportedFileExtensions supportedFileExtensions,
            IEventAggregator events,
            IChooseFileDialogFactory chooseFileDialogFactory,
            IHaveMainScheduler haveMainScheduler,
            IDocumentTranslateQuotaViewModel quotaViewModel,
            IDisplayDocumentQuotaReachedView displayDocumentQuotaReachedView,
            IFileSystem fileSystem,
            CompositeDisposable compositeDisposable,
            IDna3198 dna3198,
            DocumentFileHandling documentFileHandling)
        {
            this.loginFacade = loginFacade;
            this.supportedFileExtensions = supportedFileExtensions;
            this.events = events;
            this.chooseFileDialogFactory = chooseFileDialogFactory;
            this.quotaViewModel = quotaViewModel;
            this.displayDocumentQuotaReachedView = displayDocumentQuotaReachedView;
            this.fileSystem = fileSystem;
            this.dna3198 = dna3198;

            PendingFiles = new ReadOnlyObservableCollection<PendingFileViewModel>(pendingFileViewModels);
            RemovePendingFileCommand = new SimpleCommand<PendingFileViewModel>(CancelPendingFile);
            ChooseFileCommand = new SimpleCommand(OnChooseFile);

            this.loginFacade.ObserveUserChanges
                .Subscribe(_ => RaisePropertyChanged(nameof(DocumentTranslationInfo)))
                .DisposeLaterBy(compositeDisposable);

            // On logout, the list is cleared on the main scheduler, so collection changes and
            // their notifications happen there.
            this.loginFacade.ObserveUserChanges
                .Where(change => !change.IsLoggedIn)
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ => RemoveAllPendingFiles())
                .DisposeLaterBy(compositeDisposable);

            // Watches CollectionChanged by event name. Any add, remove or clear re-raises the two
            // properties that depend on the count.
            Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(pendingFileViewModels, "CollectionChanged")
                .Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(HasPendingFiles));
                    RaisePropertyChanged(nameof(IsIconsVisible));
                })
                .DisposeLaterBy(compositeDisposable);

            // A ChooseFileToTranslate message opens the same dialog as ChooseFileCommand,
            // marshalled to the main scheduler.
            this.events.Observe<ChooseFileToTranslate>()
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ => OnChooseFile())
                .DisposeLaterBy(compositeDisposable);
            // There is no ObserveOn here, so these files are added on whichever thread publishes
            // the event.
            this.events.Observe<DocumentTranslateFile>()
                .Subscribe(docTransFile => OnAddNewPendingFiles(docTransFile.Filepaths))
                .DisposeLaterBy(compositeDisposable);
        }

        /// <summary>
        /// Silently ignores paths that do not exist and paths already pending. Duplicates are
        /// detected through PendingFileViewModel.Equals, which compares full paths. A statistic
        /// carrying the file's extension is published only when the file is actually added.
        /// </summary>
        public void AddPendingFile(string filename)
        {
            if (fileSystem.IsFileExists(filename))
            {
                var pendingFileViewModel = new PendingFileViewModel(filename);

                if (!PendingFiles.Contains(pendingFileViewModel))
                {
                    pendingFileViewModels.Add(pendingFileViewModel);

                    events.Publish(new DocumentTranslationStatistic(DocumentTranslationStatisticKind.PdfDocumentChosen, ViewOpenedKind.BeforeChoose, new DocumentTranslationStatisticData(pendingFileViewModel.Extension)));
                }
            }
        }

        private void OnChooseFile()
        {
            // The dialog offers only the extensions allowed for the current login state and may
            // return several files.
            var files = chooseFileDialogFactory.Create(supportedFileExtensions.GetDocumentTranslationExtensions(loginFacade.CurrentUser.IsLoggedIn)).ShowWithMultiSelection();
            // If the selection is not empty, it is published as TranslateFile and the files are
            // not added here. A cancelled dialog with no files publishes nothing.
            if (files.Any())
            {
                events.Publish(new TranslateFile(files, false));
            }
        }

        /// <summary>
        /// Matches by full-path equality. Removing a file that is not in the list does nothing.
        /// </summary>
        public void RemovePendingFile(PendingFileViewModel pendingFileViewModel)
        {
            pendingFileViewModels.Remove(pendingFileViewModel);
        }

        /// <summary>
        /// Handler for RemovePendingFileCommand. It removes the file and then publishes the removal
        /// statistic, even if the file was not in the list.
        /// </summary>
        private void CancelPendingFile(PendingFileViewModel pendingFileToRemove)
        {
            RemovePendingFile(pendingFileToRemove);

            var stat = new DocumentTranslationStatistic(DocumentTranslationStatisticKind.RemoveThisDocument, ViewOpenedKind.BeforeChoose, new DocumentTranslationStatisticData(pendingFileToRemove.Extension));

            events.Publish(stat);
        }

        private void RemoveAllPendingFiles()
        {
            pendingFileViewModels.Clear();
        }

        /// <summary>
        /// All-or-nothing: if the quota cannot hold every non-empty path, none is added. The quota
        /// check counts paths before AddPendingFile filters out missing files and duplicates.
        /// </summary>
        private void OnAddNewPendingFiles(params string[] filepaths)
        {
            var files = filepaths.Where(filepath => !string.IsNullOrEmpty(filepath)).ToList();
            if (!files.Any())
            {
                return;
            }

            // A limit below 1 means there is no quota, so the check is skipped and every path goes
            // to AddPendingFile.
            if (quotaViewModel.HasDocumentQuota)
            {
                // Files already pending are subtracted from the quota. For example, with 5
                // remaining and 3 pending, 2 are left. Choosing 3 files then shows the dialog with
                // 2 and adds none.
                var remainingDocumentQuota = quotaViewModel.RemainingDocumentQuota - PendingFiles.Count;
                if (remainingDocumentQuota < files.Count)
                {
                    displayDocumentQuotaReachedView.Show(remainingDocumentQuota);
                    return;
                }
            }

            foreach (var filepath in files)
            {
                AddPendingFile(filepath);
            }
        }
    }
}

/*
 * Declares the contracts the document translation screen binds to: the documents being translated
 * with a command per document, the files waiting to be translated, the choice of target language,
 * and the limits on file size.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DeepL.ViewModels.DocumentTranslation
{
    public interface IDocumentTranslateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The collection is read-only, so views can observe changes but only the implementing view
        /// model can add or remove items.
        /// </summary>
        ReadOnlyObservableCollection<DocumentViewModel> Documents { get; }
        bool IsLoggedIn { get; }
        bool IsLoading { get; }
        bool ShowTryProBanner { get; }
        ICommand TranslateCommand { get; }
        ICommand OpenDocumentCommand { get; }
        ICommand CancelDocumentTranslationCommand { get; }
        ICommand RetryDocumentCommand { get; }
        ICommand RemoveDocumentCommand { get; }
        ICommand TryDeepLProCommand { get; }
        ICommand UpgradeDeepLProSubscriptionCommand { get; }
    }

    public interface IPendingFilesViewModel : INotifyPropertyChanged
    {
        ReadOnlyObservableCollection<PendingFileViewModel> PendingFiles { get; }
        bool HasPendingFiles { get; }
        string DocumentTranslationInfo { get; }
        ICommand ChooseFileCommand { get; }
        ICommand RemovePendingFileCommand { get; }
        /// <summary>
        /// Through this interface, only these two methods change PendingFiles, because the
        /// collection itself is exposed read-only.
        /// </summary>
        void AddPendingFile(string filename);
        void RemovePendingFile(PendingFileViewModel pendingFileViewModel);
    }

    public interface ISelectedTargetLanguageViewModel : INotifyPropertyChanged
    {
        Localization.CultureViewModel[] PossibleLanguages { get; }
        Localization.CultureViewModel SelectedLanguage { get; set; }
    }

    public interface IFileTooLargeViewModel
    {
        /// <summary>
        /// Whole-number limits for each plan and file type; only PDF has a separate value for the
        /// free plan.
        /// </summary>
        int MaxAllowedFileSizeMiBForProGeneric { get; }
        int MaxAllowedFileSizeMiBForProHtml { get; }
        int MaxAllowedFileSizeMiBForProTxt { get; }
        int MaxAllowedFileSizeMiBForFreePdf { get; }
        int MaxAllowedFileSizeMiBForProPdf { get; }
    }
}

/*
 * Declares the contract that the glossary picker binds to: the list of glossaries and the selected
 * one, flags for loading, error and popup state, and three commands.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DeepL.ViewModels.DocumentTranslation.Glossary
{
    public interface IGlossariesViewModel : INotifyPropertyChanged
    {
        ReadOnlyObservableCollection<GlossaryViewModel> PossibleGlossaries { get; }
        GlossaryViewModel SelectedGlossary { get; set; }
        bool HasGlossaries { get; }
        bool IsLoadingGlossaries { get; }
        bool IsGlossaryLoadingError { get; }
        bool IsGlossaryPopupOpen { get; set; }
        ICommand OpenGlossaryPopupMenuCommand { get; }
        ICommand GlossaryItemClickCommand { get; }
        ICommand TryDeepLProForGlossaryCommand { get; }
    }
}

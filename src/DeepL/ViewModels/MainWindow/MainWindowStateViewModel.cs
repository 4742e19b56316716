/*
 * Holds the main window's selected tab and its visible and active flags as bindable properties,
 * and maps page switch requests onto tabs.
 */
using System.ComponentModel;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.MainWindow.Display;

namespace DeepL.ViewModels.MainWindow
{
    public enum MainWindowTab
    {
        Text,
        Document,
        /// <summary>
        /// An alias of Document with the same underlying value 1, so the two names compare equal
        /// and ScanPdf follows as 2.
        /// </summary>
        DocumentTranslation = Document,
        ScanPdf
    }

    public enum MainWindowPage
    {
        Text,
        Document
    }

    public interface IMainWindowStateViewModel : INotifyPropertyChanged
    {
        MainWindowTab SelectedTab { get; set; }
        bool IsVisible { get; set; }
        bool IsActive { get; set; }
    }

    internal class MainWindowStateViewModel : ViewModelBase, IMainWindowStateViewModel, ISwitchMainWindowPage
    {
        private MainWindowTab selectedTab;
        private bool isVisible;
        private bool isActive;

        public MainWindowTab SelectedTab
        {
            get => selectedTab;
            set => SetAndRaisePropertyChanged(ref selectedTab, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetAndRaisePropertyChanged(ref isVisible, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => SetAndRaisePropertyChanged(ref isActive, value);
        }

        public void SwitchPage(MainWindowPage page)
        {
            // Only Document maps to the Document tab. Every other page value, including an unnamed
            // cast, selects Text, so ScanPdf is never chosen here.
            SelectedTab = page == MainWindowPage.Document ? MainWindowTab.Document : MainWindowTab.Text;
        }
    }
}

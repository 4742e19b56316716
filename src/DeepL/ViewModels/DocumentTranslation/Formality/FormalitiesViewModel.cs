/*
 * Offers a fixed set of formality choices as view model objects and holds the selected one, which
 * starts at Default and raises a property change notification when set.
 */
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.ViewModels.Helper;

namespace DeepL.ViewModels.DocumentTranslation.Formality
{
    public interface IFormalitiesViewModel
    {
        DocTransFormalityViewModel SelectedFormality { get; set; }
    }

    public class DocTransFormalityViewModel
    {
        public static readonly DocTransFormalityViewModel Default = new DocTransFormalityViewModel(DocTransFormality.Default);
        public static readonly DocTransFormalityViewModel Formal = new DocTransFormalityViewModel(DocTransFormality.Formal);
        public static readonly DocTransFormalityViewModel Informal = new DocTransFormalityViewModel(DocTransFormality.Informal);

        private readonly DocTransFormality formality;

        /// <summary>
        /// The constructor is private, so the three static fields are the only instances. Because
        /// the class keeps default reference equality, a selection only matches these exact
        /// objects.
        /// </summary>
        private DocTransFormalityViewModel(DocTransFormality formality)
        {
            this.formality = formality;
        }

        /// <summary>
        /// Unwraps to the model enum; for example, Formal.ToModel() yields
        /// DocTransFormality.Formal.
        /// </summary>
        public DocTransFormality ToModel() => formality;
    }

    internal class FormalitiesViewModel : ViewModelBase, IFormalitiesViewModel
    {
        private DocTransFormalityViewModel selectedFormality = DocTransFormalityViewModel.Default;

        public DocTransFormalityViewModel SelectedFormality
        {
            get => selectedFormality;
            set => SetAndRaisePropertyChanged(ref selectedFormality, value);
        }
    }
}

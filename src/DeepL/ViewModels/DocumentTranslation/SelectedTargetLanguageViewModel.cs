/*
 * Offers the supported target languages sorted by display name and tracks the selected one, saving
 * every change to user preferences. The initial selection comes from the saved language code when
 * it resolves to a supported culture. Otherwise it falls back through the current culture, its
 * parent, English (GB) and the default.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Utilities.Culture;

namespace DeepL.ViewModels.DocumentTranslation
{
    internal class SelectedTargetLanguageViewModel : Helper.ViewModelBase, ISelectedTargetLanguageViewModel, INotifyPropertyChanged
    {
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private readonly Localization.ICulturesViewModel culturesViewModel;
        private readonly ICultures cultures;
        private Localization.CultureViewModel selectedLanguage;

        public Localization.CultureViewModel[] PossibleLanguages { get; }

        public Localization.CultureViewModel SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                // Saves the choice only when the value actually changes. The value must be
                // non-null, because its Name is read.
                if (SetAndRaisePropertyChanged(ref selectedLanguage, value, nameof(SelectedLanguage)))
                {
                    userPreferencesHandling.DocTransLastTargetLanguage = value.Name;
                }
            }
        }

        public SelectedTargetLanguageViewModel(
            IUserPreferencesHandling userPreferencesHandling,
            Localization.ICulturesViewModel culturesViewModel,
            ICurrentCultureInfo currentCultureInfo,
            ICultures cultures)
        {
            this.userPreferencesHandling = userPreferencesHandling;
            this.cultures = cultures;
            this.culturesViewModel = culturesViewModel;

            // The list is sorted once at construction and does not change afterwards.
            PossibleLanguages = culturesViewModel.SupportedLanguages.OrderBy(vm => vm.DisplayName).ToArray();

            // Assigns the field rather than the property, so restoring the selection raises no
            // notification and does not write the preference back.
            selectedLanguage = LoadSavedLastTargetLanguage(currentCultureInfo.CurrentCulture);
        }

        private Localization.CultureViewModel LoadSavedLastTargetLanguage(System.Globalization.CultureInfo currentUiCulture)
        {
            if (cultures.TryResolveLanguageCode(userPreferencesHandling.DocTransLastTargetLanguage,
                    out var culture))
            {
                // A saved generic Portuguese code is mapped to the Portugal variant before the
                // lookup.
                if (Equals(culture, CultureInfos.Portuguese))
                {
                    culture = CultureInfos.PortuguesePt;
                }
                var cultureViewModel = culturesViewModel.Find(culture);
                // A code that cannot be resolved, or a culture that is not supported, falls
                // through to the culture-based fallbacks below.
                if (cultureViewModel is object)
                {
                    return cultureViewModel;
                }
            }

            if (currentUiCulture is object)
            {
                // For example, if a regional culture is not listed, its neutral parent is tried
                // next, then English (GB), then the default.
                return culturesViewModel.Find(currentUiCulture)
                       ?? culturesViewModel.Find(currentUiCulture.Parent)
                       ?? culturesViewModel.Find(CultureInfos.EnglishGb)
                       ?? culturesViewModel.Default;
            }
            else
            {
                return culturesViewModel.Find(CultureInfos.EnglishGb)
                       ?? culturesViewModel.Default;
            }
        }
    }
}

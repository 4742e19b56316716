/*
 * Builds the list of target languages once, at construction, with their localized display names
 * and whether they support formality. It also looks entries up by culture; Default is the en-US
 * entry.
 */
using System.Globalization;
using System.Linq;
using DeepL.Models.Localization;

namespace DeepL.ViewModels.Localization
{
    public interface ICulturesViewModel
    {
        CultureViewModel[] SupportedLanguages { get; }
        CultureViewModel Default { get; }
        CultureViewModel Find(CultureInfo culture);
    }

    public class CultureViewModel
    {
        public CultureInfo CultureInfo { get; }
        public string Name => CultureInfo.Name;
        public string DisplayName { get; }
        public bool IsSupportingFormality { get; }

        public CultureViewModel(CultureInfo cultureInfo, string displayName, bool isSupportingFormality)
        {
            CultureInfo = cultureInfo;
            DisplayName = displayName;
            IsSupportingFormality = isSupportingFormality;
        }
    }

    // The target languages that the translator offers, and whether it translates them formally or informally.
    internal class CulturesViewModel : ICulturesViewModel
    {
        /// <summary>
        /// There are 31 entries, 10 of them with formality. The array order becomes the order of
        /// SupportedLanguages.
        /// </summary>
        private static readonly (string Code, bool IsSupportingFormality)[] targetLanguages =
        {
            ("bg", false), ("cs", false), ("da", false), ("de", true), ("el", false), ("en-GB", false), ("en-US", false),
            ("es", true), ("et", false), ("fi", false), ("fr", true), ("hu", false), ("id", false), ("it", true),
            ("ja", true), ("ko", false), ("lt", false), ("lv", false), ("nb", false), ("nl", true), ("pl", true),
            ("pt-BR", true), ("pt-PT", true), ("ro", false), ("ru", true), ("sk", false), ("sl", false), ("sv", false),
            ("tr", false), ("uk", false), ("zh", false),
        };

        public CultureViewModel[] SupportedLanguages { get; }
        /// <summary>
        /// Each read runs a new linear Find, but it returns the same en-US instance every time
        /// because SupportedLanguages is built only once.
        /// </summary>
        public CultureViewModel Default => Find(CultureInfo.GetCultureInfo("en-US"));

        public CulturesViewModel(ICultures cultures)
        {
            SupportedLanguages = targetLanguages
                .Select(language =>
                {
                    // GetCultureInfo returns cached read-only instances and throws
                    // CultureNotFoundException for a code it does not know. That exception would
                    // make the whole constructor fail.
                    var culture = CultureInfo.GetCultureInfo(language.Code);
                    return new CultureViewModel(culture, cultures.GetLocalizedLanguageName(culture), language.IsSupportingFormality);
                })
                .ToArray();
        }

        /// <summary>
        /// Matches with CultureInfo.Equals, which compares the culture name and compare info, so
        /// de-DE does not match de. Returns null when nothing matches.
        /// </summary>
        public CultureViewModel Find(CultureInfo culture) => SupportedLanguages.FirstOrDefault(language => Equals(language.CultureInfo, culture));
    }
}

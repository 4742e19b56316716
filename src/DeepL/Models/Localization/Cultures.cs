using System.Globalization;

namespace DeepL.Models.Localization
{
    public interface ICultures
    {
        string GetLocalizedLanguageName(CultureInfo culture);
        bool TryResolveLanguageCode(string languageCode, out CultureInfo culture);
    }

    internal class Cultures : ICultures
    {
        public string GetLocalizedLanguageName(CultureInfo culture) => culture.DisplayName;

        public bool TryResolveLanguageCode(string languageCode, out CultureInfo culture)
        {
            culture = null;
            try
            {
                culture = string.IsNullOrWhiteSpace(languageCode) ? null : CultureInfo.GetCultureInfo(languageCode);
            }
            catch (CultureNotFoundException)
            {
            }

            return culture is not null;
        }
    }
}

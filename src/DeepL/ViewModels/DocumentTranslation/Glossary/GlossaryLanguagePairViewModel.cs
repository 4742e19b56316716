/*
 * Holds the source and target cultures of one term dictionary for display, and tests whether that
 * pair matches a requested source and target language.
 */
using System;
using System.Globalization;
using DeepL.Models.Glossary;

namespace DeepL.ViewModels.DocumentTranslation.Glossary
{
    public class GlossaryLanguagePairViewModel
    {
        public CultureInfo SourceLanguage { get; }
        /// <summary>
        /// The full culture name is upper-cased, for example "en-US" becomes "EN-US".
        /// </summary>
        public string SourceLanguageText => SourceLanguage.Name.ToUpper();
        public CultureInfo TargetLanguage { get; }
        public string TargetLanguageText => TargetLanguage.Name.ToUpper();
        public bool IsBidirectional { get; set; }

        public GlossaryLanguagePairViewModel(TermDictionaryInfo termDictionaryInfo)
        {
            SourceLanguage = termDictionaryInfo.SourceLanguage;
            TargetLanguage = termDictionaryInfo.TargetLanguage;
        }

        public bool IsFiltered(string sourceLanguageFilter, string targetLanguageFilter)
        {
            // A missing or blank value in either filter makes every pair match.
            if (string.IsNullOrWhiteSpace(sourceLanguageFilter) ||
                string.IsNullOrWhiteSpace(targetLanguageFilter))
            {
                return true;
            }
            // Only two-letter language codes are compared, ignoring case, so a filter of "EN"
            // matches both en-US and en-GB.
            var sourceLanguageEqualsSourceLanguageFilter = SourceLanguage.TwoLetterISOLanguageName.Equals(sourceLanguageFilter, StringComparison.OrdinalIgnoreCase) &&
                                                           TargetLanguage.TwoLetterISOLanguageName.Equals(targetLanguageFilter, StringComparison.OrdinalIgnoreCase);
            var sourceLanguageEqualsTargetLanguageFilter = SourceLanguage.TwoLetterISOLanguageName.Equals(targetLanguageFilter, StringComparison.OrdinalIgnoreCase) &&
                                                           TargetLanguage.TwoLetterISOLanguageName.Equals(sourceLanguageFilter, StringComparison.OrdinalIgnoreCase);
            // A pair de→en matches the filter source en, target de only when IsBidirectional is
            // set; otherwise the direction must match exactly.
            return IsBidirectional
                ? sourceLanguageEqualsSourceLanguageFilter || sourceLanguageEqualsTargetLanguageFilter
                : sourceLanguageEqualsSourceLanguageFilter;
        }
    }
}

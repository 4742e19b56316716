/*
 * Builds a read-only view of a termbase: its id, its name as Title, and one language pair view
 * model for each dictionary info.
 */
using System.Collections.Generic;
using System.Linq;
using DeepL.Models.Glossary;

namespace DeepL.ViewModels.DocumentTranslation.Glossary
{
    public class GlossaryViewModel
    {
        public string TermbaseId { get; }
        public string Title { get; }
        public IReadOnlyList<GlossaryLanguagePairViewModel> LanguagePairs { get; }

        public GlossaryViewModel(Termbase termbase)
        {
            TermbaseId = termbase.TermbaseId;
            Title = termbase.Name;
            // ToList builds the pairs once, in source order.
            LanguagePairs = termbase.TermDictionaryInfos.Select(info => new GlossaryLanguagePairViewModel(info)).ToList();
        }
    }
}

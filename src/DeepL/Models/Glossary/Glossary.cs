using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace DeepL.Models.Glossary
{
    public interface IGlossaryRequester
    {
        Task<IEnumerable<Termbase>> GetTermbases();
    }

    public sealed record Termbase(string TermbaseId, string Name, IReadOnlyList<TermDictionaryInfo> TermDictionaryInfos);

    public sealed record TermDictionaryInfo(CultureInfo SourceLanguage, CultureInfo TargetLanguage);
}

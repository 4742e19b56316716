using DeepL.Models.Statistics.Domain;

namespace DeepL.Models.DocumentTranslation.Formality
{
    public enum DocTransFormality
    {
        Default,
        Formal,
        Informal
    }

    public static class DocTransFormalityExtensions
    {
        public static FormalityStatistic ToStatisticFormality(this DocTransFormality formality) => formality switch
        {
            DocTransFormality.Formal => FormalityStatistic.Formal,
            DocTransFormality.Informal => FormalityStatistic.Informal,
            _ => FormalityStatistic.Default
        };
    }
}

using System.Globalization;

namespace DeepL.Utilities.Culture
{
    public interface ICurrentCultureInfo
    {
        CultureInfo CurrentCulture { get; }
    }

    internal class CurrentCultureInfo : ICurrentCultureInfo
    {
        public CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;
    }

    public static class CultureInfos
    {
        public static readonly CultureInfo Portuguese = CultureInfo.GetCultureInfo("pt");
        public static readonly CultureInfo PortuguesePt = CultureInfo.GetCultureInfo("pt-PT");
        public static readonly CultureInfo EnglishGb = CultureInfo.GetCultureInfo("en-GB");
    }
}

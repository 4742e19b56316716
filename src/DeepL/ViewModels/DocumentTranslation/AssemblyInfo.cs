using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ViewModels.DocumentTranslation.Tests")]

namespace DeepL.ViewModels.DocumentTranslation
{
    internal class AssemblyInfo
    {
    }
}

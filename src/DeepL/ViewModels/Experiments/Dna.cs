/*
 * Declares one read-only boolean flag per interface for consumers to query; IDna3009 declares no
 * members.
 */
namespace DeepL.ViewModels.Experiments
{
    public interface IDna2911
    {
        bool InformUserAboutDocTransProgress { get; }
    }

    public interface IDna3009
    {
    }

    public interface IDna3105
    {
        bool ShowSelectionOfFormalityAndGlossary { get; }
    }

    public interface IDna3198
    {
        bool ShowNewIcons { get; }
    }
}

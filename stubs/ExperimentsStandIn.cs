// Stand-in for the experiment flags (IDna2911, IDna3009, IDna3105, IDna3198): each is what the caller sets.
using DeepL.ViewModels.Experiments;

namespace DeepL.Stubs
{
    public class ExperimentsStandIn : IDna2911, IDna3009, IDna3105, IDna3198
    {
        public bool InformUserAboutDocTransProgress { get; set; }
        public bool ShowSelectionOfFormalityAndGlossary { get; set; }
        public bool ShowNewIcons { get; set; }
    }
}

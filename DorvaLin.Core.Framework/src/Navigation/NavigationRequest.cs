using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// A navigation to perform: the intent, the form it starts from and the form it opens. An
    /// automatic follow-up navigation runs right after this one.
    /// </summary>
    public class NavigationRequest
    {
        public NavigationRequest(IntentDefinition intent, IFormViewModel sourceForm, IFormViewModel targetForm, NavigationFlags flags = NavigationFlags.None)
        {
            Intent = intent;
            SourceForm = sourceForm;
            TargetForm = targetForm;
            Flags = flags;
        }

        public IntentDefinition Intent { get; set; }

        public IFormViewModel SourceForm { get; }

        public IFormViewModel TargetForm { get; }

        public NavigationFlags Flags { get; }

        public NavigationRequest AutoNavigationRequest { get; set; }
    }
}

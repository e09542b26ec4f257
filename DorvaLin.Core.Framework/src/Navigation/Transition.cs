using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Navigation;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Where an intent leads: the intent, the form it opens and the navigation that follows on its
    /// own, if any.
    /// </summary>
    public class Transition
    {
        public Transition(IntentDefinition intent, FormDefinition formDefinition, AutoNavigationDefinition autoNavigation = null)
        {
            Intent = intent;
            FormDefinition = formDefinition;
            AutoNavigation = autoNavigation;
        }

        public IntentDefinition Intent { get; }

        public FormDefinition FormDefinition { get; }

        public AutoNavigationDefinition AutoNavigation { get; }
    }
}

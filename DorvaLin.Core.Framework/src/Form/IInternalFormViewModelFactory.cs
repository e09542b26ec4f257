/*
 * Internal factory for empty forms, forms that are a transition's target (built from its context
 * match and optional parameters), and error forms showing a message for an intent.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.Framework.Form
{
   internal interface IInternalFormViewModelFactory : IFormViewModelFactory
   {
      IInternalFormViewModel CreateEmptyForm();
      IInternalFormViewModel CreateNavigationTargetForm(Transition transition, ContextTransitionMatch contextTransitionMatch, IFormParameters parameters = null);
      IInternalFormViewModel CreateErrorForm(string errorMessage, IntentDefinition intent);
   }
}

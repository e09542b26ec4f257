/*
 * Creates form view models. Internal methods build empty, navigation-target and error forms for
 * this assembly. Public methods build nested forms under a parent form, and custom forms either
 * from an in-app id and form id or from a form definition with its source intent.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Form
{
	public interface IFormViewModelFactory
	{
		internal IFormViewModel CreateEmptyForm();
		/// <summary>
		/// parameters defaults to null, so the transition and context match are the only required
		/// inputs.
		/// </summary>
		internal IFormViewModel CreateNavigationTargetForm(Transition transition, ContextMatch contextMatch, IFormParameters parameters = null);
		internal IFormViewModel CreateErrorForm(string errorMessage, IntentDefinition intent);
		IFormViewModel CreateNestedForm(IFormViewModel parentForm, IFormHeaderDefinition headerDefinition, IBaseWidgetDefinition rootWidgetDefinition, IntentType? intentTypeOverride = null);
		IFormViewModel CreateCustomForm(string inAppId, string formId, ContextItemImport contextItemImport = null, IStandaloneFormContext standaloneFormContext = null);
		/// <summary>
		/// Every parameter after sourceIntent is optional and defaults to null.
		/// </summary>
		IFormViewModel CreateCustomForm(FormDefinition formDefinition, IntentDefinition sourceIntent, ContextItemImport contextItemImport = null, IFormParameters formParameters = null, ICustomWidgetFactory customWidgetFactory = null);
	}
}

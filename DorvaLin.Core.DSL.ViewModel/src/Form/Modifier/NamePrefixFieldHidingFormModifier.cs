using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <inheritdoc />
	/// <summary>
	///     This view modifier hides the <see cref="StringFieldViewModel" /> belonging to the title field -> <see cref="string" /> name="GWNAMEPREFIX"
	///     for the address creation if the name prefixes are not enabled in the account admin.
	///     The fields will still be evaluated during UseCases, only their visibility is changed in terms of the form widgets.
	/// </summary>
	[FormModifier]
	public class NamePrefixFieldHidingFormModifier : FormModifier
	{
		private readonly ISession _session;

		/// <inheritdoc />
		public NamePrefixFieldHidingFormModifier(ISession session)
		{
			_session = session;
		}

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// Hiding applies only when name prefixes are disabled in the session settings and an
			// address record form is being edited; view mode is left as is.
			if (!_session.Settings.General.NamePrefixesEnabled
			    && formViewModel.Mode == FormState.Edit
			    && formViewModel.IsRecordForm((ObjectTypeName)"ADDRESS"))
			{
				RemoveNamePrefixWidgetWidget(formViewModel);
			}
		}

		/// <summary>
		///     Removes a <see cref="StringFieldViewModel" /> belonging to the title field -> <see cref="string" /> name="GWNAMEPREFIX"
		/// </summary>
		/// <param name="formViewModel"></param>
		private void RemoveNamePrefixWidgetWidget(IFormViewModel formViewModel)
		{
			// Only the widget is removed; the underlying field value is untouched.
			formViewModel.RemoveMatchingWidget(IsNamePrefixField);
		}

		/// <summary>
		///     Is the <paramref name="widgetViewModel" /> a <see cref="StringFieldViewModel" /> belonging to the title field -> <see cref="string" />
		///     name="GWNAMEPREFIX" ?
		/// </summary>
		/// <param name="widgetViewModel"></param>
		/// <returns></returns>
		private bool IsNamePrefixField(IWidgetViewModel widgetViewModel)
			=> widgetViewModel is StringFieldViewModel stringFieldViewModel
			   && string.Equals(((stringFieldViewModel.BaseDefinition as IFieldWidgetDefinition))?.Ref?.Name, "GWNAMEPREFIX");
	}
}

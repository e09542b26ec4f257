/*
 * Adds an informational message block to address record forms opened in read mode. Whether the
 * block shows is left to the condition handler named in its visibility property, so the form only
 * builds the widget and does not test the condition itself.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier;

[FormModifier]
public class AddressDeactivatedMessageFormModifier : FormModifier
{
	/// <summary>
	/// Builds the message block's view model from the definition assembled in
	/// AddMessageBlockWidget.
	/// </summary>
	private readonly IWidgetViewModelFactory _widgetViewModelFactory;

	public AddressDeactivatedMessageFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
	{
		_widgetViewModelFactory = widgetViewModelFactory;
	}

	public override void OnAfterFormCreated(IFormViewModel formViewModel)
	{
		// Any form that is not an address record, and an address form in any mode other than Read,
		// is left unchanged.
		if (!formViewModel.IsRecordForm(ObjectTypeNames.Address) || formViewModel.Mode != FormState.Read)
			return;

		AddMessageBlockWidget(formViewModel);
	}

	private void AddMessageBlockWidget(IFormViewModel formViewModel)
	{
		var widgetDefinition = new MessageBlockDefinition
		{
			Visibility = new ConditionIdProperty("dorvalin.internal.AddressDeactivatedConditionHandler"),
			Level = new ScriptableProperty<MessageBlockLevel>(MessageBlockLevel.Info),
			Message = new ScriptableProperty<string>(Strings.AddressDeactivatedMessage)
		};

		var widgetViewModel =
			_widgetViewModelFactory.CreateWidgetViewModel(widgetDefinition, formViewModel, null);

		// A null result means the factory produced no view model for this definition, so nothing
		// is added.
		if (widgetViewModel == null)
			return;

		AddWidgetToFormTop(formViewModel, widgetViewModel);
	}
}

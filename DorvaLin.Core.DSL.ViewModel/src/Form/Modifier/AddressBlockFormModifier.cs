/*
 * Adds an address block widget to address forms shown in read mode that contain a business card
 * widget. It tries to place the block right after the card and falls back to the root container at
 * index 0. The injected factory builds the widget view model.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier;

[FormModifier]
public class AddressBlockFormModifier : FormModifier
{
	private readonly IWidgetViewModelFactory _widgetViewModelFactory;

	public AddressBlockFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
	{
		_widgetViewModelFactory = widgetViewModelFactory;
	}

	public override void OnAfterFormCreated(IFormViewModel formViewModel)
	{
		// The block is only added to address records shown in display mode that already contain a
		// business card widget.
		if (formViewModel.IsRecordForm(ObjectTypeNames.Address) &&
		    formViewModel.Mode == FormState.Read &&
		    formViewModel.FindWidgetByType<BusinessCardViewModel>() != null)
		{
			AddAddressBlockWidget(formViewModel);
		}
	}

	private void AddAddressBlockWidget(IFormViewModel formViewModel)
	{
		var widgetDefinition = new AddressBlockDefinition();

		var widgetViewModel =
			_widgetViewModelFactory.CreateWidgetViewModel(widgetDefinition, formViewModel, null);

		// If the factory returns null, the form is left unchanged.
		if (widgetViewModel == null)
			return;

		//Add widget after the business card widget
		if (formViewModel.AddWidgetAfterWidgetOfType<BusinessCardViewModel>(widgetViewModel))
			return;

		// Runs only when AddWidgetAfterWidgetOfType returns false, so the widget is added exactly
		// once.
		AddWidgetToRootContainer(formViewModel, widgetViewModel, 0);
	}
}

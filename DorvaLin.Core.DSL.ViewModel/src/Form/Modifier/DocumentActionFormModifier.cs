/*
 * In read-mode memo forms, replaces the open-link button for the document file resource with a
 * document actions widget. It first finds the existing button and checks that its definition
 * references that field. It then builds the new widget through the factory and inserts it after
 * the button before removing the button. Forms without a matching button stay unchanged.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Document;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier;

[FormModifier]
public class DocumentActionFormModifier : FormModifier
{
	private readonly IWidgetViewModelFactory _widgetViewModelFactory;

	public DocumentActionFormModifier(
		IWidgetViewModelFactory widgetViewModelFactory
	)
	{
		_widgetViewModelFactory = widgetViewModelFactory;
	}

	public override void OnAfterFormCreated(IFormViewModel formViewModel)
	{
		if (formViewModel.Mode != FormState.Read || formViewModel.Definition.Id != "smartdesign.document.Memo")
			return;

		var existingOpenLinkButton = formViewModel.FindWidgetByType<OpenLinkButtonViewModel>();
		// A missing button, or one bound to any field other than the document file resource,
		// leaves the form as it is.
		if (!(existingOpenLinkButton?.BaseDefinition is OpenLinkButtonDefinition openLinkButtonDefinition && openLinkButtonDefinition.Ref?.Name == FieldNames.Document.FileResource))
			return;

		var definition = new DocumentActionsDefinition();

		var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);
		if (widgetViewModel == null)
			return;

		// Insertion must come first because it locates its anchor by the OpenLinkButtonViewModel
		// type; once the button is removed, that anchor is gone.
		formViewModel.AddWidgetAfterWidgetOfType<OpenLinkButtonViewModel>(widgetViewModel);
		// Matches by reference, so only the button found above is removed, not other open-link
		// buttons.
		formViewModel.RemoveMatchingWidget(widget => widget == existingOpenLinkButton);
	}
}

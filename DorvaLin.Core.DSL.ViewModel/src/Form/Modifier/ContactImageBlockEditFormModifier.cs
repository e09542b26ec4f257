/*
 * Form modifier that inserts a business-card widget as the first child of the form's root
 * container. It does this only in edit mode, on supported record forms for address records.
 * Address forms are recognized by their InAppId containing "smartdesign.address".
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.BusinessCard;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class ContactImageBlockEditFormModifier : IFormModifier
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public ContactImageBlockEditFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            if (formViewModel.IsSupportedRecordForm() == false ||
                formViewModel.Mode != FormState.Edit)
            {
                return;
            }

            // This is containment, not equality, so any InAppId that has this text as a substring
            // counts.
            if (formViewModel.InAppId.Contains("smartdesign.address"))
            {
                AddContactImageBlockWidget(formViewModel);
            }
        }

        private void AddContactImageBlockWidget(IFormViewModel formViewModel)
        {
            var rootWidgetContainerViewModel = formViewModel.RootWidget as IContainerViewModel;
            // When the root widget is not a container, the null-conditional call skips the whole
            // invocation, factory call included; index 0 puts the card before all existing
            // children.
            rootWidgetContainerViewModel?.AddChild(
                _widgetViewModelFactory.CreateWidgetViewModel(new BusinessCardDefinition(), formViewModel, null, null),
                0);
        }
    }
}

/*
 * Ensures that forms whose record object type is BSVOUCHER show a receipt positions list. When
 * none exists, it builds a ReceiptPositionsListDefinition with a resource caption and turns it
 * into a view model through the factory. That widget goes just before the permissions widget, or
 * into the root container when that insertion reports failure.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class ReceiptPositionsFormModifier : FormModifier
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public ReceiptPositionsFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // The object type check runs first, so the widget search only happens for voucher
            // forms.
            if (formViewModel.GetRecordObjectTypeName() == "BSVOUCHER" &&
                !ContainsReceiptPositionWidget(formViewModel))
            {
                AddReceiptPositionWidget(formViewModel);
            }
        }

        private bool ContainsReceiptPositionWidget(IFormViewModel formViewModel)
        {
            return formViewModel.FindWidgetByType<ReceiptPositionListViewModel>() is not null;
        }

        private void AddReceiptPositionWidget(IFormViewModel formViewModel)
        {
            var widgetDefinition = new ReceiptPositionsListDefinition
            {
                Caption = Strings.ReceiptPositionListCaption
            };

            var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(widgetDefinition, formViewModel);

            // True means the widget was placed ahead of a PermissionsViewModel and needs no
            // further placement.
            var hasBeenInsertedInItems = formViewModel.AddWidgetBeforeWidgetOfType<PermissionsViewModel>(widgetViewModel);
            if (hasBeenInsertedInItems)
            {
                return;
            }

            // Fallback when no permissions widget took the insertion, so the list still ends up in
            // the form.
            AddWidgetToRootContainer(formViewModel, widgetViewModel, -1);
        }
    }
}

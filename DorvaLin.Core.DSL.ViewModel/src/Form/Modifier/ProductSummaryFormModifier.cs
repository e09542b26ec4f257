/*
 * Replaces the keyword and product number fields of the product record form with a product summary
 * widget. OnAfterFormCreated checks its conditions in order: the definition id and a supported
 * record form, then the product images feature, then the absence of an image field. In edit mode
 * it removes the keyword and product number string fields, and in every mode that passes the
 * checks it inserts a ProductSummaryViewModel at the top of the root container.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class ProductSummaryFormModifier : FormModifier
    {
        /// <summary>
        /// The four injected services are used only to construct the ProductSummaryViewModel.
        /// </summary>
        private readonly IImageProviders _imageProviders;
        private readonly IFeatureSet _featureSet;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;

        public ProductSummaryFormModifier(IImageProviders imageProviders, IFeatureSet featureSet, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager)
        {
            _imageProviders = imageProviders;
            _featureSet = featureSet;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            const string formDefinitionId = "smartdesign.product.Record";

            if (formViewModel.Definition.Id != formDefinitionId || !formViewModel.IsSupportedRecordForm())
            {
                return;
            }

            // When the product images feature is reported unavailable, the form keeps its original
            // fields.
            if (_featureSet.ProductImages.IsAvailable is false)
            {
                return;
            }

            // A form that already has an ImageFieldViewModel is left untouched, including its
            // keyword and number fields.
            if (formViewModel.FindWidgetByType<ImageFieldViewModel>() is not null)
            {
                return;
            }

            // Only edit mode removes the two fields; other modes keep them and still receive the
            // summary widget.
            if (formViewModel.Mode == FormState.Edit)
            {
                RemoveKeywordField(formViewModel);
                RemoveProductNumberField(formViewModel);
            }

            AddProductSummaryWidget(formViewModel);
        }

        private void RemoveKeywordField(IFormViewModel formViewModel)
        {
            formViewModel.RemoveMatchingWidget(IsKeywordField);
        }

        private void RemoveProductNumberField(IFormViewModel formViewModel)
        {
            formViewModel.RemoveMatchingWidget(IsProductNumberField);
        }

        /// <summary>
        /// Matches only a StringFieldViewModel whose definition is a field definition bound to the
        /// keyword field. A definition of another kind, or a missing Ref, gives a null name that
        /// does not match.
        /// </summary>
        private bool IsKeywordField(IWidgetViewModel widgetViewModel)
        {
            if (widgetViewModel is not StringFieldViewModel stringField)
            {
                return false;
            }

            return string.Equals(
                (stringField.BaseDefinition as IFieldWidgetDefinition)?.Ref?.Name,
                FieldNames.Keyword);
        }

        /// <summary>
        /// Same test as IsKeywordField, but against the product number field name.
        /// </summary>
        private bool IsProductNumberField(IWidgetViewModel widgetViewModel)
        {
            if (widgetViewModel is not StringFieldViewModel stringField)
            {
                return false;
            }

            return string.Equals(
                (stringField.BaseDefinition as IFieldWidgetDefinition)?.Ref?.Name,
                FieldNames.Product.Number);
        }

        private void AddProductSummaryWidget(IFormViewModel formViewModel)
        {
            var productSummaryViewModel = new ProductSummaryViewModel(_imageProviders, _radialMenuViewModelFactory, _windowManager, formViewModel);
            // Index 0 places the summary first in the root container.
            AddWidgetToRootContainer(formViewModel, productSummaryViewModel, 0);
        }
    }
}

using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// Shows some basic information on a product/project.
    /// </summary>
    public class ProductSummaryViewModel : WidgetViewModel
    {
        private readonly IImageProviders _imageProviders;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// The product name field.
        /// </summary>
        private ICoreField _productNameField;

        /// <summary>
        /// The product number field.
        /// </summary>
        private ICoreField _productNumberField;

        /// <summary>
        /// The context item with the data object.
        /// </summary>
        private IContextItemWithDataObject _contextItemWithDataObject;

        /// <summary>
        /// The owner form of the widget.
        /// </summary>
        private readonly IFormViewModel _ownerForm;

        /// <summary>
        /// The productname.
        /// </summary>
        public string ProductName
        {
            // Returns an empty string rather than null when no product has been applied yet or the
            // field holds no value, so bindings never see null.
            get { return _productNameField?.GetValue<string>() ?? string.Empty; }
        }

        /// <summary>
        /// The product number.
        /// </summary>
        public string ProductNumber
        {
            get { return _productNumberField?.GetValue<string>() ?? string.Empty; }
        }

        /// <summary>
        /// The product image.
        /// </summary>
        public ICrossImage ProductImage
        {
            get { return _productImage; }
            set
            {
                _productImage = value;
                OnPropertyChanged(nameof(ProductImage));
            }
        }

        /// <summary>
        /// The open radial menu command.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand
        {
            // A new command instance is built on every read of this property; a view that compares
            // command references will see a different object each time.
            get { return new AsyncCommand<OpenRadialMenuParameter>(OpenRadialMenuAsync); }
        }

        /// <summary>
        /// Creates a new <see cref="ProductSummaryViewModel"/>.
        /// </summary>
        /// <param name="imageProviders"></param>
        /// <param name="radialMenuViewModelFactory"></param>
        /// <param name="windowManager"></param>
        /// <param name="ownerForm"></param>
        public ProductSummaryViewModel(IImageProviders imageProviders, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IFormViewModel ownerForm)
        {
            _imageProviders = imageProviders;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _ownerForm = ownerForm;
        }

        /// <summary>
        /// Apply data from the given <see cref="IContext"/>.
        /// </summary>
        /// <param name="context"></param>
        public override async Task ApplyContext(IContext context)
        {
            // The base context is applied first; the product fields are only replaced when the
            // primary item actually carries a data object, otherwise the previous product stays
            // shown.
            await base.ApplyContext(context);
            IContextItemWithDataObject contextItemWithDataObject;
            if (context.TryGetPrimary(out contextItemWithDataObject) && contextItemWithDataObject.DataObject != null)
            {
                _contextItemWithDataObject = contextItemWithDataObject;
                var dataObject = contextItemWithDataObject.DataObject;
                SetCoreFields(dataObject);
                // Assumes every data object reaching this widget is an ICoreXrmObject; any other
                // type throws an InvalidCastException here.
                var guid = ((ICoreXrmObject)dataObject).GGUID;
                // The image lookup reads the object type from _contextItemWithDataObject, so that
                // field must be assigned before this call.
                SetProductImage(guid);
            }
        }

        /// <summary>
        /// Sets the core fields.
        /// </summary>
        /// <param name="productCoreDataObject"></param>
        private void SetCoreFields(ICoreDataObject productCoreDataObject)
        {
            // Detaches from the previous fields before they are replaced, so an earlier product's
            // value changes no longer raise ProductName or ProductNumber.
            UnRegisterFromFieldChangedEvents();
            if (productCoreDataObject == null)
                return;
            // The product name is read from the generic Keyword field, not from a product-specific
            // field.
            _productNameField = productCoreDataObject[LorleRix.DomainEntity.FieldNames.Keyword];
            _productNumberField = productCoreDataObject[LorleRix.DomainEntity.FieldNames.Product.Number];
            RegisterForFieldChangedEvents();
            // Both properties are raised after the swap because the bound view still holds the old
            // product's text.
            OnPropertyChanged(nameof(ProductName));
            OnPropertyChanged(nameof(ProductNumber));
        }

        /// <summary>
        /// Raised when <see cref="_productNameField"/> value was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ProductNameFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(ProductName));
        }

        /// <summary>
        /// Raised when <see cref="_productNumberField"/> value was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ProductNumberFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(ProductNumber));
        }

        /// <summary>
        /// Opens the radial menu for the product and displays it.
        /// </summary>
        /// <returns></returns>
        private async Task OpenRadialMenuAsync(OpenRadialMenuParameter openRadialMenuParameter)
        {
            // Does nothing until ApplyContext has received a primary item with a data object.
            if (_contextItemWithDataObject == null)
                return;
            var dataSource = new RadialMenuCoreDataObjectSource(_contextItemWithDataObject);
            // The current ProductImage is passed along, so the menu shows whatever picture has
            // been loaded so far, possibly null.
            await _radialMenuViewModelFactory.ShowForDataSourceAsync(_windowManager, _ownerForm, this, dataSource, ProductImage, openRadialMenuParameter);
        }

        /// <summary>
        /// Registers for the field changed events of the product fields.
        /// </summary>
        void RegisterForFieldChangedEvents()
        {
            // Either field may be null when the data object lacks it; each handler is attached
            // only where a field exists.
            if (_productNameField != null)
            {
                _productNameField.ValueChanged += ProductNameFieldOnValueChanged;
            }
            if (_productNumberField != null)
            {
                _productNumberField.ValueChanged += ProductNumberFieldOnValueChanged;
            }
        }

        /// <summary>
        /// Unregisters from the field changed events of the product fields.
        /// </summary>
        void UnRegisterFromFieldChangedEvents()
        {
            if (_productNameField != null)
            {
                _productNameField.ValueChanged -= ProductNameFieldOnValueChanged;
            }
            if (_productNumberField != null)
            {
                _productNumberField.ValueChanged -= ProductNumberFieldOnValueChanged;
            }
        }

        /// <summary>
        /// The product image.
        /// </summary>
        private ICrossImage _productImage;

        /// <summary>
        /// Sets the product image.
        /// </summary>
        /// <param name="productGuid"></param>
        private void SetProductImage(GUID productGuid)
        {
            // The cast throws if the context item does not also implement
            // IContextItemWithObjectType; the null-conditional only covers a null item.
            var productObjectType = ((IContextItemWithObjectType)_contextItemWithDataObject)?.ObjectType;
            if (productObjectType == null)
                return;
            // A cached image of at most the catalog size is requested, with "product_placeholder"
            // as the fallback resource; progress is reported to the owner form when one exists.
            ProductImage = _imageProviders.DataObjectImages.Get(
                productObjectType,
                productGuid,
                imageMaxDimension: Dimensions.ProductCatalogImageMaxSize,
                fallbackResourceName: "product_placeholder",
                refreshCached: false,
                progressTracker: _ownerForm?.ProgressTracker);
        }

        /// <summary>
        /// Called when the content is unloaded.
        /// </summary>
        public override void OnUnload()
        {
            // Detaching here keeps the long-lived data object fields from holding this view model
            // alive after the widget is unloaded.
            UnRegisterFromFieldChangedEvents();
            base.OnUnload();
        }
    }
}

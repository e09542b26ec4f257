/*
 * Presents one position row of an opportunity position tree and lets it be edited inline. The
 * constructor reads five core fields from the position data object: product number, adjusted
 * price, quantity, quantity unit and relative discount. It hooks their value changes so that the
 * matching display strings raise property-change notifications. SwitchToInlineEditModeAsync builds
 * the inline field view models once and then turns EditMode on. SwitchToReadMode marks the data
 * object dirty and turns EditMode off. OnUnload removes every handler the constructor attached and
 * unloads the child field view models, so it must run when the row is discarded.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Field;
using LorleRix.DomainEntity;
using IFieldWidgetViewModelFactory = DorvaLin.Core.Framework.Widget.Field.IFieldWidgetViewModelFactory;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public sealed class PositionItemViewModel : PositionBaseItemViewModel
    {
        #region Fields

        private readonly IFieldWidgetViewModelFactory _fieldWidgetViewModelFactory;

        private readonly ICoreField _quantityField;
        private readonly ICoreField _quantityUnitField;
        private readonly ICoreField _discountField;
        private readonly ICoreField _productPriceField;
        private readonly ICoreField _productNumberField;

        /// <summary>
        /// Wraps the quantity definition with a Unit taken from the quantity unit field's display
        /// value. QuantityUnitChanged keeps that unit current, and the inline quantity field view
        /// model shares this same definition.
        /// </summary>
        private readonly MutableFieldDefinition _quantityFieldDefinition;
        /// <summary>
        /// Forces two decimal places when formatting the relative discount.
        /// </summary>
        private readonly MutableFieldDefinition _discountFieldDefinition;

        /// <summary>
        /// Time of the last accepted EditMode change, used to ignore a new switch into edit mode
        /// that comes too soon afterwards.
        /// </summary>
        private DateTime? _lastEditModeChangeTime;
        private bool _editMode;
        private ICommand _openEditFormCommand;
        private bool _isOptional;

        #endregion

        #region Properties

        /// <summary>
        /// The extra inner padding applies only when the row sits inside a group, that is when
        /// GroupIndentWidth is positive; otherwise it is 0.
        /// </summary>
        public override int AdditionalIndentWidth => GroupIndentWidth <= 0
            ? 0
            : (int) Dimensions.OpportunityPositionInnerItemSidePadding;

        /// <summary>
        /// A product number "4711" becomes "(4711)". The whitespace check already covers null and
        /// empty values, which give an empty string.
        /// </summary>
        public string ProductIDText => string.IsNullOrWhiteSpace(_productNumberField.DisplayValue)
                                       || string.IsNullOrEmpty(_productNumberField.DisplayValue)
            ? string.Empty
            : "(" + _productNumberField.DisplayValue + ")";

        public string DiscountText
        {
            get
            {
                var discount = _discountField.GetValue<decimal?>();
                // A missing or zero discount shows nothing. Any other value is formatted with the
                // two-decimal definition and without a suffix.
                if (!discount.HasValue || discount.Value == decimal.Zero)
                {
                    return string.Empty;
                }

                return _discountField.GetDisplayValue(_discountFieldDefinition, ValueFormatOptions.NoSuffix);
            }
        }

        /// <summary>
        /// Formats through the unit-carrying definition, so the current quantity unit appears with
        /// the number.
        /// </summary>
        public string QuantityText => _quantityField.GetDisplayValue(_quantityFieldDefinition, ValueFormatOptions.Default);

        public string ProductPrice => _productPriceField.DisplayValue;

        public ObservableCollection<FieldViewModel> FieldViewModels { get; internal set; }

        public ICommand OpenEditFormCommand
        {
            get { return _openEditFormCommand; }
            private set
            {
                // Skips the notification when the same command is assigned again.
                if (_openEditFormCommand == value) return;

                _openEditFormCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of this property returns a new command instance.
        /// </summary>
        public ICommand SwitchToReadModeCommand => new SimpleCommand(SwitchToReadMode);

        public bool EditMode
        {
            get { return _editMode; }
            private set
            {
                if (_editMode == value) return;

                // Turning edit mode on is ignored within 500 ms of the last accepted change. For
                // example, leaving edit mode at t and re-entering at t+300 ms leaves EditMode
                // false. Turning it off is never blocked, and the timestamp only moves on an
                // accepted change.
                if (value && _lastEditModeChangeTime.HasValue)
                {
                    var result = DateTime.Now.Subtract(_lastEditModeChangeTime.Value);
                    if (result.TotalMilliseconds < 500)
                        return;
                }

                _editMode = value;
                OnPropertyChanged();

                _lastEditModeChangeTime = DateTime.Now;
            }
        }

        public ICrossImage EditIcon { get; } = CrossImage.FromResource("command_edit");

        public bool IsOptional
        {
            get { return _isOptional; }
            // Raises the notification even when the value is unchanged.
            private set
            {
                _isOptional = value;
                OnPropertyChanged();
            }
        }

        public bool IsEditable { get; }

        #endregion

        #region Constructor

        public PositionItemViewModel(IFieldWidgetViewModelFactory fieldWidgetViewModelFactory, IPositionHelper positionHelper, IPositionTreeItem positionTreeItem, bool editable)
            : base(positionHelper, positionTreeItem)
        {
            _fieldWidgetViewModelFactory = fieldWidgetViewModelFactory;

            _productNumberField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.ProductNumberField, ProductNumberChanged);
            _productPriceField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.AdjustedPriceField, ProductPriceChanged);
            _quantityField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.QuantityField, QuantityChanged);
            _quantityUnitField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.QuantityUnitField, QuantityUnitChanged);
            _discountField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.DiscountRelativeField, DiscountChanged);

            // Built after the fields are resolved, because it reads the quantity field's
            // definition and the unit field's current display value.
            _quantityFieldDefinition = new MutableFieldDefinition(_quantityField.Definition, _quantityField)
            {
                Unit = _quantityUnitField.DisplayValue
            };
            _discountFieldDefinition = new MutableFieldDefinition(_discountField.Definition, _discountField)
            {
                Scale = 2
            };

            IsEditable = editable;
            IsOptional = PositionTreeItem.IsOptional;

            // Keeps IsOptional in step with the tree item; OnUnload removes this handler.
            PositionTreeItem.IsOptionalChanged += OnIsOptionalChanged;
        }

        private void ProductNumberChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(ProductIDText));
        }

        private void ProductPriceChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(ProductPrice));
        }

        private void QuantityChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(QuantityText));
        }

        private void QuantityUnitChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The unit is updated before the notification so that QuantityText is re-read with the
            // new unit.
            _quantityFieldDefinition.Unit = _quantityUnitField.DisplayValue;
            OnPropertyChanged(nameof(QuantityText));
        }

        private void DiscountChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(DiscountText));
        }

        /// <summary>
        /// A currency change alters how the price and sum are shown, so both are refreshed after
        /// the base handling.
        /// </summary>
        protected override void CurrencyNatChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            base.CurrencyNatChanged(sender, eventArgs);

            OnPropertyChanged(nameof(ProductPrice));
            OnPropertyChanged(nameof(SumText));
        }

        private void OnIsOptionalChanged(object sender, EventArgs eventArgs)
        {
            IsOptional = PositionTreeItem.IsOptional;
        }

        #endregion

        #region Methods

        public async Task SwitchToInlineEditModeAsync(IContext positionContext, ICommand openEditFormCommand, IFormViewModel ownerForm)
        {
            // A second call while editing does nothing and leaves the current edit-form command in
            // place.
            if (_editMode)
                return;

            OpenEditFormCommand = openEditFormCommand;

            // The fields are awaited first so that FieldViewModels is ready when EditMode turns
            // on. If the 500 ms guard rejects the switch, the command and fields are still set.
            await SetupEditFields(positionContext, ownerForm);

            EditMode = true;
        }

        private async Task SetupEditFields(IContext positionContext, IFormViewModel ownerForm)
        {
            // The field view models are created only once, and later edit sessions reuse them.
            if (FieldViewModels != null)
                return;

            // The four fields are created one after another in this order: quantity, discount,
            // price, total. An entry is null if the factory did not produce a FieldViewModel.
            var fields = new ObservableCollection<FieldViewModel>
            {
                await CreateFieldViewModelAsync(positionContext, ownerForm, _quantityField.FieldName, ValueFormatOptions.NoSuffix, _quantityFieldDefinition),
                await CreateFieldViewModelAsync(positionContext, ownerForm, _discountField.FieldName, ValueFormatOptions.NoSuffix, null),
                await CreateFieldViewModelAsync(positionContext, ownerForm, _productPriceField.FieldName, ValueFormatOptions.Default, null),
                await CreateFieldViewModelAsync(positionContext, ownerForm, TotalPriceField.FieldName, ValueFormatOptions.Default, null)
            };

            FieldViewModels = fields;
            OnPropertyChanged(nameof(FieldViewModels));
        }

        private async Task<FieldViewModel> CreateFieldViewModelAsync(IContext positionContext, IFormViewModel ownerForm, FieldName fieldName, ValueFormatOptions valueFormatOptions, IFieldDefinition customFieldDefinition = null)
        {
            var viewModelDefinition = new FieldWidgetDefinition
            {
                Ref = new FieldProperty(fieldName)
            };

            // The field is always created in read state against the position's context.
            var widgetViewModel = _fieldWidgetViewModelFactory.Create(viewModelDefinition, FormState.Read, positionContext);
            var fieldViewModel = widgetViewModel as FieldViewModel;
            if (fieldViewModel == null) return null;

            fieldViewModel.DisplayValueFormatOptions = valueFormatOptions;
            fieldViewModel.Initialize(viewModelDefinition, ownerForm);

            await fieldViewModel.ApplyContext(positionContext);

            // Only the quantity field passes a definition here. It is applied after ApplyContext,
            // so the view model ends up formatting with the shared definition.
            if (customFieldDefinition != null)
            {
                fieldViewModel.DisplayValueFieldDefinition = customFieldDefinition;
            }

            return fieldViewModel;
        }

        #region Read <-> Edit

        public void SwitchToReadMode()
        {
            if (!_editMode) return;

            // Marks the position data object dirty before edit mode ends.
            PositionCoreDataObject.MarkAsDirty();
            OpenEditFormCommand = null;
            EditMode = false;
        }

        #endregion

        #endregion

        #region Overrides

        public override void OnUnload()
        {
            // Child view models exist only if edit mode was entered; null entries are skipped.
            if (FieldViewModels != null)
            {
                foreach (var viewModel in FieldViewModels)
                {
                    viewModel?.OnUnload();
                }
            }

            _productNumberField.ValueChanged -= ProductNumberChanged;
            _productPriceField.ValueChanged  -= ProductPriceChanged;
            _quantityField.ValueChanged      -= QuantityChanged;
            _quantityUnitField.ValueChanged  -= QuantityUnitChanged;
            _discountField.ValueChanged      -= DiscountChanged;

            PositionTreeItem.IsOptionalChanged -= OnIsOptionalChanged;

            // The base class is unloaded last, after this class has removed its own subscriptions.
            base.OnUnload();
        }

        #endregion
    }
}

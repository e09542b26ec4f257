/*
 * Decimal field view model that gives its numeric base a decimal value editor and a decimal range
 * validator. For currency fields, ApplyContext subscribes to the value changes of the object's
 * currency code field. Each such change re-raises StringValue so the displayed text is read again,
 * even though the number itself has not changed. The field whose event was subscribed is kept in
 * _currencyCodeField so that OnUnload can detach the same handler before base unloading.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class DecimalFieldViewModel : NumericFieldViewModel<decimal> 
    {
        /// <summary>
        /// Used only to build the value editor in CreateValueEditor.
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ICurrencyService _currencyService;

        /// <summary>
        /// Reference to the decimal field that holds the currency code of the current object
        /// </summary>
        private ICoreField _currencyCodeField;

        public DecimalFieldViewModel(IDeviceInfoProvider deviceInfoProvider,
                                     ICurrencyService currencyService,
                                     IMainThreadDispatcher mainThreadDispatcher,
                                     IObjectTypeDefinitionRepository objectTypeDefinitionRepository, 
                                     IImageProviders imageProviders,
                                     IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _currencyService = currencyService;
        }

        /// <inheritdoc />
        protected override IFieldValueEditor<decimal?> CreateValueEditor()
        {
            // The editor gets delegates rather than values, so each call reads the current Value,
            // FieldDefinition and DisplayValueFormatOptions instead of those present when the
            // editor was created.
            return new DecimalFieldValueEditor(_deviceInfoProvider, () => Value, () => FieldDefinition, () => DisplayValueFormatOptions);
        }

        /// <inheritdoc />
        protected override NumericRangeValidatorBase<decimal> CreateRangeValidator()
        {
            // The allowed range comes from the field definition.
            return new DecimalRangeValidator(FieldDefinition);
        }

        /// <inheritdoc />
        public override async Task ApplyContext(IContext context)
        {
            // The base work is awaited to completion before any currency subscription is made.
            await base.ApplyContext(context);

            // Register to the changes of currency code field. This is required to support multi currency support
            // in read mode.
            if (IsCurrencyField())
            {
                // Non-currency fields never subscribe, so _currencyCodeField stays null for them
                // and OnUnload skips the detach.
                RegisterToCurrencyCodeFieldChanges();
            }
        }

        private void RegisterToCurrencyCodeFieldChanges()
        {
            var currencyFieldName = DataObject.ObjectTypeDefinition.CurrencyFieldName;
            // If the object type names no currency field (null or empty), nothing is subscribed
            // and read mode keeps its current text.
            if (!string.IsNullOrEmpty(currencyFieldName))
            {
                // Fetch the currency field and register to changes.
                _currencyCodeField = DataObject[currencyFieldName];
                // The currency field holds a reference to this view model through this handler
                // until OnUnload removes it.
                _currencyCodeField.ValueChanged += CurrencyCodeChanged;
            }
        }

        /// <summary>
        /// The sender and arguments are ignored; any currency code change triggers the same
        /// notification.
        /// </summary>
        private void CurrencyCodeChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Inform about changed string value, even though the value is unchanged.
            OnPropertyChanged(nameof(StringValue));
        }

        private bool IsCurrencyField()
        {
            // A field counts as currency when either its standard type or its custom type is
            // Currency.
            return FieldDefinition.FieldType == FieldType.Currency ||
                   FieldDefinition.CustomFieldType == CustomFieldType.Currency;
        }

        /// <inheritdoc />
        public override void OnUnload()
        {
            // Null when the field is not a currency field, when the object type has no currency
            // field name, or when ApplyContext never ran.
            if (_currencyCodeField != null)
            {
                _currencyCodeField.ValueChanged -= CurrencyCodeChanged;
            }

            base.OnUnload();
        }
    }
}

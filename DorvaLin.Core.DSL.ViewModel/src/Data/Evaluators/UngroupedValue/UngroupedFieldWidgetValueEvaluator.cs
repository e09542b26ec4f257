/*
 * Produces the formatted text of one field from a context item's data object and keeps that text
 * live. On the first evaluation it looks up the named context item (or the primary one) and takes
 * the field from the item's data object. It then subscribes to the field's value changes and, when
 * the item can swap data objects, to replacement events. Field changes and replacements both raise
 * ValueChanged so the widget re-evaluates; a replacement first rebinds to the same-named field on
 * the new data object. OnUnload detaches both subscriptions, so a later evaluation binds afresh.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public class UngroupedFieldWidgetValueEvaluator : UngroupedWidgetValueEvaluator
    {
        private readonly IValueFormatterService _valueFormatterService;

        private readonly IContext _context;
        private readonly FieldProperty _fieldProperty;

        /// <summary>
        /// Resolved on the first evaluation and cleared on unload.
        /// </summary>
        private IContextItemWithDataObject _contextItem;
        /// <summary>
        /// Field currently subscribed to; it is reset on unload and replaced whenever the data
        /// object is replaced.
        /// </summary>
        private ICoreField _coreField;

        public UngroupedFieldWidgetValueEvaluator(IScriptEvaluatorFactory scriptEvaluatorFactory, ScriptContextProvider scriptContextProvider,
            ScriptableProperty<string> customUnitProperty, IValueFormatterService valueFormatterService, IContext context, FieldProperty fieldProperty)
            : base(scriptEvaluatorFactory, scriptContextProvider, customUnitProperty)
        {
            _valueFormatterService = valueFormatterService;

            _context = context;
            _fieldProperty = fieldProperty;
        }

        /// <summary>
        /// Completes synchronously because binding and formatting need no awaiting, so the result
        /// is wrapped in an already finished task.
        /// </summary>
        protected override Task<IUngroupedWidgetValue> GetValueAsync(string unit, CancellationToken cancellationToken)
        {
            InitializeContextItem();

            return Task.FromResult((IUngroupedWidgetValue)new UngroupedWidgetValue(GetFormattedValue(unit)));
        }

        private void InitializeContextItem()
        {
            // Binding happens once per load, and later calls reuse the item and its subscriptions.
            if (_contextItem != null)
                return;

            if (!_context.TryGetItemOrPrimary(_fieldProperty.ContextItemName, out _contextItem))
                return;

            SubscribeToField(_contextItem);

            if (_contextItem is IContextItemWithReplaceableDataObject contextItemWithReplaceableDataObject)
                contextItemWithReplaceableDataObject.DataObjectReplaced += OnDataObjectReplaced;
        }

        private string GetFormattedValue(string unit)
        {
            // With no bound field, for example when the item had no data object, the result is an
            // empty string rather than a failure.
            if (_coreField == null)
                return string.Empty;

            if (CoreObjectValueAccessors.GetFieldValue(_coreField, CoreObjectValueAccessors.CoreObjectValueDefaults.Null) == null)
                return string.Empty;

            // A blank or whitespace unit keeps the field's own DisplayValue. Otherwise the field
            // is formatted through a MutableFieldDefinition built from its definition with Unit
            // set to the requested unit, so a unit such as "kg" changes only how this value is
            // shown.
            return string.IsNullOrWhiteSpace(unit) ? _coreField.DisplayValue : _valueFormatterService.Format(_coreField, _contextItem?.DataObject, new MutableFieldDefinition(_coreField.Definition, _coreField) { Unit = unit });
        }

        private void OnDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
        {
            // Unsubscribing first detaches the handler from the old data object's field, so
            // changes to that field no longer raise ValueChanged after the swap.
            UnsubscribeFromField();

            SubscribeToField(contextItem);

            RaiseValueChanged();
        }

        private void SubscribeToField(IContextItemWithDataObject contextItem)
        {
            // Without a data object nothing is bound, and GetFormattedValue then falls back to an
            // empty string.
            if (contextItem?.DataObject == null)
                return;

            _coreField = contextItem.DataObject[_fieldProperty.Name];
            _coreField.ValueChanged += CoreFieldOnValueChanged;
        }

        private void UnsubscribeFromField()
        {
            if (_coreField == null)
                return;

            _coreField.ValueChanged -= CoreFieldOnValueChanged;
            _coreField = null;
        }

        private void CoreFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            RaiseValueChanged();
        }

        public override void OnUnload()
        {
            UnsubscribeFromField();

            if (_contextItem is IContextItemWithReplaceableDataObject contextItemWithReplaceableDataObject)
                contextItemWithReplaceableDataObject.DataObjectReplaced -= OnDataObjectReplaced;

            // Clearing the item lets InitializeContextItem bind again if the evaluator is
            // evaluated after unloading.
            _contextItem = null;

            base.OnUnload();
        }
    }
}

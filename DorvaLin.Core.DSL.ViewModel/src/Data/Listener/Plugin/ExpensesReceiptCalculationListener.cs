/*
 * Keeps the external sum of a receipt expense in step with its internal sum and its externally
 * billed flag. OnDataObjectSet stores the data object, subscribes to the internal sum and
 * externally billed fields, and caches the external sum field, which this listener only writes. A
 * change to either subscribed field first passes a guard on the expense type and on batching, then
 * runs one of two update methods through BatchChange. Both update methods round the amount they
 * write to the target field's scale through SetMoneyValue.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using System;
    using System.Linq;

    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Initiates recalculation of external sum field in expenses of type receipt
    /// whenever internal sum field or externally billed field is changed.
    /// </summary>
    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesReceiptCalculationListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Replaced on each OnDataObjectSet call; the handlers read the expense type from it when
        /// an event arrives, not when they subscribe.
        /// </summary>
        private ICoreDataObject _coreDataObject;
        private ICoreField _internalSumField;
        private ICoreField _externallyBilledField;
        private ICoreField _externalSumField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterFields(coreDataObject);
        }

        private void RegisterFields(ICoreDataObject coreDataObject)
        {
            _internalSumField = RegisterField(coreDataObject, FieldNames.Expenses.InternalSum, OnInternalFieldValueChanged);
            _externallyBilledField = RegisterField(coreDataObject, FieldNames.Expenses.ExternallyBilled, OnExternallyBilledFieldValueChanged);
            // Looked up but not subscribed: the listener writes this field and never reacts to
            // changes of it.
            _externalSumField = coreDataObject[FieldNames.Expenses.ExternalSum];
        }

        private ICoreField RegisterField(ICoreDataObject coreDataObject, FieldName fieldName, ValueChangedEventHandler eventHandler)
        {
            var coreField = coreDataObject[fieldName];
            coreField.ValueChanged += eventHandler;
            return coreField;
        }

        private void OnInternalFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Filters guard conditions 
            if (!IsReceiptExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // Batched changes of both sum fields must not trigger a recalculation.
            if (eventArgs.Batched
                    && eventArgs.ChangedFieldNames.Contains(FieldNames.Expenses.InternalSum)
                    && eventArgs.ChangedFieldNames.Contains(FieldNames.Expenses.ExternalSum))
            {
                return;
            }

            // A batched change is skipped only when it lists both InternalSum and ExternalSum, so
            // a batched change of the internal sum alone still recalculates, unlike the externally
            // billed handler below.
            _coreDataObject.BatchChange(UpdateExternalSumOnInternalSumChange);
        }

        private void OnExternallyBilledFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Any batched change of the flag is skipped here.
            if (!eventArgs.Batched && IsReceiptExpenseDataObject(_coreDataObject))
            {
                _coreDataObject.BatchChange(UpdateExternalSumOnExternallyBilledChange);
            }
        }

        private bool IsReceiptExpenseDataObject(ICoreDataObject coreDataObject)
        {
            return coreDataObject.GetExpensesTypeFromCoreDataObject() == ExpensesType.Receipt;
        }

        private void UpdateExternalSumOnInternalSumChange()
        {
            // When the expense is not billed externally, the external sum is left as it is.
            if (!IsExternallyBilled())
            {
                return;
            }

            // A null internal sum counts as 0, so the external sum becomes 0 here, whereas the
            // flag-change path below writes null for the same input.
            var internalSum = GetMoneyValue(_internalSumField);
            SetMoneyValue(_externalSumField, internalSum);
        }

        private void UpdateExternalSumOnExternallyBilledChange()
        {
            if (IsExternallyBilled())
            {
                var internalSum = _internalSumField?.GetValue<decimal?>();
                if (internalSum.HasValue)
                {
                    SetMoneyValue(_externalSumField, internalSum.Value);
                }
                else
                {
                    _externalSumField.SetValue<decimal?>(null);
                }
            }
            else
            {
                // Turning the flag off always sets the external sum to zero, whatever the internal
                // sum holds.
                _externalSumField.SetValue<decimal?>(decimal.Zero);
            }
        }

        private bool IsExternallyBilled()
        {
            // A null flag counts as not billed.
            var isExternallyBilled = _externallyBilledField?.GetValue<bool?>();
            return isExternallyBilled ?? false;
        }

        private decimal GetMoneyValue(ICoreField coreField)
        {
            var value = coreField?.GetValue<decimal?>();
            return value ?? 0;
        }

        /// <summary>
        /// Rounds the value using <see cref="MidpointRounding.AwayFromZero"/>, according to the scale of the field.
        /// </summary>
        private void SetMoneyValue(ICoreField coreField, decimal value)
        {
            // Uses the field definition's scale, or 2 when the field or its definition is missing.
            // For example, 12.345 with scale 2 becomes 12.35, and -12.345 becomes -12.35 under
            // AwayFromZero. Math.Round throws if the scale lies outside 0 to 28.
            var scale = coreField?.Definition?.Scale ?? 2;
            value = Math.Round(value, scale, MidpointRounding.AwayFromZero);
            coreField?.SetValue(value);
        }
    }
}

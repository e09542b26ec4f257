/*
 * Recomputes the internal sum of a travel expense from its kilometre count and its internal
 * kilometre price. OnDataObjectSet stores the data object and subscribes one shared handler to
 * both input fields. That handler skips batched events and non-travel expenses.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Dispatches the recalculation of the internal sum, which is calculated as product of
    /// km counter and internal km price.
    /// </summary>
    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesTravelInternalSumCalculationListener : CoreDataObjectListenerBase
    {
        private ICoreDataObject _coreDataObject;
        private ICoreField _priceKmInternal;
        private ICoreField _countKmField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterFields(coreDataObject);
        }

        private void RegisterFields(ICoreDataObject coreDataObject)
        {
            _priceKmInternal = RegisterField(coreDataObject, FieldNames.Expenses.PriceKmInternal, OnFieldValueChanged);
            _countKmField = RegisterField(coreDataObject, FieldNames.Expenses.CountKm, OnFieldValueChanged);
        }

        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Filters guard conditions 
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // The InternalSum write runs inside BatchChange, and the handlers of these listeners
            // return early on events whose Batched flag is set.
            // ExpensesTurnoverConsistencyCheckListener does not check that flag, but it copies
            // internal sums only for per diem and receipt expenses.
            _coreDataObject.BatchChange(() =>
            {
                // Both inputs are read when the batch action runs, not captured when the event
                // fired.
                var countKm = _countKmField.GetValue<int?>();
                var priceKm = _priceKmInternal.GetValue<decimal?>();

                if (countKm != null && priceKm != null)
                {
                    // The product is written without rounding: 250 km at 0.42 gives 105.00.
                    _coreDataObject[FieldNames.Expenses.InternalSum].SetValue(countKm.Value * priceKm.Value);
                }
                else
                {
                    // A missing count or price resets the internal sum to zero.
                    _coreDataObject[FieldNames.Expenses.InternalSum].SetValue<decimal>(decimal.Zero);
                }
            });
        }

        private ICoreField RegisterField(ICoreDataObject coreDataObject,
                                         FieldName fieldName,
                                         ValueChangedEventHandler eventHandler)
        {
            var coreField = coreDataObject[fieldName];
            coreField.ValueChanged += eventHandler;
            return coreField;
        }

        private bool IsTravelExpenseDataObject(ICoreDataObject coreDataObject)
        {
            return coreDataObject.GetExpensesTypeFromCoreDataObject() == ExpensesType.Travel;
        }
    }
}

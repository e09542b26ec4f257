/*
 * Recomputes the external sum of a travel expense as fixed kilometres to bill times the external
 * kilometre price. One handler is subscribed to the fixed kilometre, external price and externally
 * billed fields, so a change to any of them rewrites ExternalSum on the data object stored by
 * OnDataObjectSet. Batched events and non-travel expenses are ignored.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesTravelExternalSumCalculationListener : CoreDataObjectListenerBase
    {
        private ICoreDataObject _coreDataObject;
        private ICoreField _fixedKmToBillField;
        private ICoreField _priceKmExternalField;
        private ICoreField _externallyBilledField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterFields(coreDataObject);
        }

        private void RegisterFields(ICoreDataObject coreDataObject)
        {
            _fixedKmToBillField = RegisterField(coreDataObject, FieldNames.Expenses.FixedKmToBill, OnFieldValueChanged);
            _priceKmExternalField = RegisterField(coreDataObject, FieldNames.Expenses.PriceKmExternal, OnFieldValueChanged);
            _externallyBilledField = RegisterField(coreDataObject, FieldNames.Expenses.ExternallyBilled, OnFieldValueChanged);
        }

        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Filters guard conditions 
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // Both inputs are read as nullable; a missing value forces the zero branch below.
            var fixedKmToBill = _fixedKmToBillField.GetValue<int?>();
            var priceKmExernal = _priceKmExternalField.GetValue<decimal?>();

            // A null billed flag counts as false.
            if ((_externallyBilledField.GetValue<bool?>() ?? false)
                    && fixedKmToBill != null
                    && priceKmExernal != null)
            {
                // The int is widened to decimal, and the product is written without rounding and
                // outside BatchChange: 120 km at 0.30 gives 36.00.
                _coreDataObject[FieldNames.Expenses.ExternalSum]
                        .SetValue(fixedKmToBill.Value * priceKmExernal.Value);
            }
            else
            {
                // If the expense is not billed, or either input is missing, the external sum is
                // always reset to zero rather than keeping its old amount.
                _coreDataObject[FieldNames.Expenses.ExternalSum]
                        .SetValue<decimal>(decimal.Zero);
            }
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

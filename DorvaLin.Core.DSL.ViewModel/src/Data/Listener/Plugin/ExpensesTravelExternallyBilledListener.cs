/*
 * Fills or resets the fixed kilometres to bill of a travel expense when its externally billed flag
 * changes. OnDataObjectSet stores the data object and subscribes one handler to that flag. The
 * other fields are read and written through the data object's indexer when the event arrives.
 * Batched flag changes and non-travel expenses are ignored.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Initiates the copying of the last recorded km counter to the fixed km value of a travel expense.
    /// </summary>
    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesTravelExternallyBilledListener : CoreDataObjectListenerBase
    {
        private ICoreDataObject _coreDataObject;        
        private ICoreField _externallyBilledField;
        /// <summary>
        /// Is called when data object is ready to be used.
        /// </summary>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterFields(coreDataObject);
        }

        private void RegisterFields(ICoreDataObject coreDataObject)
        {
            _externallyBilledField = RegisterField(coreDataObject, FieldNames.Expenses.ExternallyBilled, OnExternallyBilledFieldValueChanged);
        }

        private void OnExternallyBilledFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Filters guard conditions 
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // A null flag counts as false and takes the reset branch.
            if (_externallyBilledField.GetValue<bool?>() ?? false)
            {
                // A null fixed value counts as 0, so it is treated the same as a value of zero.
                int fixedKmToBill = _coreDataObject[FieldNames.Expenses.FixedKmToBill].GetValue<int?>() ?? 0;
                int? lastCountKm = _coreDataObject[FieldNames.Expenses.CountKm].GetValue<int?>();
                // Copies the kilometre count only when nothing nonzero has been fixed yet: fixed 0
                // and count 250 gives 250, while a fixed 80 stays 80. A null count leaves the
                // field untouched.
                if (lastCountKm != null && fixedKmToBill == 0)
                {
                    _coreDataObject[FieldNames.Expenses.FixedKmToBill].SetValue(lastCountKm.Value);
                }
            }
            else
            {
                // Turning the flag off always clears the fixed kilometres to 0; unlike the writes
                // in several other listeners here, this write is not wrapped in BatchChange.
                _coreDataObject[FieldNames.Expenses.FixedKmToBill].SetValue(0);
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

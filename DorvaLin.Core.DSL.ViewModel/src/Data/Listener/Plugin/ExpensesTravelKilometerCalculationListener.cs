/*
 * Keeps the start reading, end reading and distance of a travel expense consistent, with distance
 * = end - start. OnDataObjectSet stores the data object and subscribes one handler to each of the
 * three fields. Changing the start or the end first pulls the other reading along if the distance
 * would otherwise be negative, then rewrites the distance. Changing the distance moves the end
 * reading. Each handler skips batched events and non-travel expenses, and the corrective writes to
 * the other reading run inside BatchChange.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesTravelKilometerCalculationListener : CoreDataObjectListenerBase
    {
        private ICoreDataObject _coreDataObject;
        private ICoreField _countKmStartField;
        private ICoreField _countKmEndField;
        private ICoreField _countKmField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterFields(coreDataObject);
        }

        private void RegisterFields(ICoreDataObject coreDataObject)
        {
            _countKmStartField = RegisterField(coreDataObject, FieldNames.Expenses.CountKmStart, OnCountKmStartFieldValueChanged);
            _countKmEndField = RegisterField(coreDataObject, FieldNames.Expenses.CountKmEnd, OnCountKmEndFieldValueChanged);
            _countKmField = RegisterField(coreDataObject, FieldNames.Expenses.CountKm, OnCountKmFieldValueChanged);
        }

        private void OnCountKmStartFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // Null readings count as 0.
            int start = _countKmStartField.GetValue<int?>() ?? 0;
            int end = _countKmEndField.GetValue<int?>() ?? 0;

            _coreDataObject.BatchChange(() =>
            {
                // A start beyond the end drags the end up to it: start 1200 and end 1000 set the
                // end to 1200 and the distance to 0. The lambda also assigns the captured local
                // end, so the distance below uses the raised value once BatchChange has run the
                // action.
                if (end < start)
                {
                    end = start;
                    _countKmEndField.SetValue(start);
                }
            });

            // Written outside BatchChange. If this write reaches OnCountKmFieldValueChanged as an
            // unbatched event, that handler sets the end to start + count, which equals the end
            // already held.
            _countKmField.SetValue(end - start);
        }

        private void OnCountKmEndFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            int start = _countKmStartField.GetValue<int?>() ?? 0;
            int end = _countKmEndField.GetValue<int?>() ?? 0;

            _coreDataObject.BatchChange(() =>
            {
                // An end below the start pulls the start down to it: start 1200 and end 1000 set
                // the start to 1000 and the distance to 0.
                if (end < start)
                {
                    start = end;
                    _countKmStartField.SetValue(end);
                }
            });

            _countKmField.SetValue(end - start);
        }

        private void OnCountKmFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched || !IsTravelExpenseDataObject(_coreDataObject))
            {
                return;
            }

            int start = _countKmStartField.GetValue<int?>() ?? 0;
            int count = _countKmField.GetValue<int?>() ?? 0;

            _coreDataObject.BatchChange(() =>
            {
                // The start stays fixed and the end follows the distance: start 1000 and count 250
                // give an end of 1250.
                _countKmEndField.SetValue(start + count);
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

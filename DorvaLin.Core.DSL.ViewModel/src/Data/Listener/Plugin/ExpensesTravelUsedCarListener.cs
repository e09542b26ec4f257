/*
 * Fetches the last recorded kilometre reading when a car is chosen on a travel expense and writes
 * it as the start reading. The constructor receives the backend and the dispatcher, and
 * OnDataObjectSet stores the data object and subscribes to the used car field. A nonempty car
 * value schedules UpdateCountKmStartField on the dispatcher. That method queries
 * ExpensesTravelLastUsedKmHelper through the backend, then sets the start and end readings in one
 * batch.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using System;
    using System.Threading.Tasks;

    using DorvaLin.Core.Base.Interface;
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Initiates the copying of the last recorded km counter to the KM start field of a travel expense.
    /// </summary>
    [CoreDataObjectListener(objectTypeName: "ITDSPESEN", EditingOnly = true)]
    public class ExpensesTravelUsedCarListener : CoreDataObjectListenerBase
    {
        private readonly IBackend _backend;
        private readonly ICrossDispatcher _crossDispatcher;

        public ExpensesTravelUsedCarListener(IBackend backend,
                                             ICrossDispatcher crossDispatcher)
        {
            _backend = backend;
            _crossDispatcher = crossDispatcher;
        }

        private ICoreDataObject _coreDataObject;
        private ICoreField _usedCarField;

        /// <summary>
        /// Is called when data object is ready to be used.
        /// </summary>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
            RegisterToFieldChanges(coreDataObject);
        }

        private void RegisterToFieldChanges(ICoreDataObject coreDataObject)
        {
            // The null check stops a second OnDataObjectSet call from adding a second
            // subscription; the field from the first call is kept.
            if (_usedCarField == null)
            {
                _usedCarField = coreDataObject[FieldNames.Expenses.UsedCar];
                _usedCarField.ValueChanged += UsedCarFieldOnValueChanged;
            }
        }

        private void UsedCarFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched
                    || _usedCarField == null
                    || _coreDataObject.GetExpensesTypeFromCoreDataObject() != ExpensesType.Travel)
            {
                return;
            }

            // A cleared car selection does nothing, and the existing readings stay.
            if (string.IsNullOrEmpty(_usedCarField.GetValue<string>()))
            {
                return;
            }

            // The handler returns without waiting for the lookup to finish.
            _crossDispatcher.ExecuteAndForget(UpdateCountKmStartField);
        }

        private async Task UpdateCountKmStartField()
        {
            int? lastKm = await new ExpensesTravelLastUsedKmHelper(_backend)
                .GetLastKm(_coreDataObject);

            // If there is no known last reading, the fields stay unchanged.
            if (lastKm != null)
            {
                _coreDataObject.BatchChange(() =>
                {
                    _coreDataObject[FieldNames.Expenses.CountKmStart].SetValue(lastKm.Value);

                    // The end moves by the same amount as the start, so the distance is kept: a
                    // last reading of 45000 and a distance of 250 give start 45000 and end 45250.
                    // A null distance counts as 0.
                    var countKm = _coreDataObject[FieldNames.Expenses.CountKm]
                            .GetValue<int?>() ?? 0;

                    _coreDataObject[FieldNames.Expenses.CountKmEnd].SetValue(lastKm.Value + countKm);
                });
            }
        }
    }
}

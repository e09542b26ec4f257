/*
 * Keeps manual per-diem calculation switched on when the session settings say per diem is always
 * computed manually. OnDataObjectSet subscribes to the CalculateManually field only for per-diem
 * expense objects and caches that object. When the flag changes to false outside a batch, the
 * handler rewrites it from the session setting.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ITDSPESEN", EditingOnly = true)]
    public class ExpensesPerDiemCalculateManuallyListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;
        private ICoreField _calculateManually;
        private ICoreDataObject _coreDataObject;

        public ExpensesPerDiemCalculateManuallyListener(ISession session)
        {
            _session = session;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            base.OnDataObjectSet(coreDataObject);

            // Other expense types get no subscription, and the cached field and object stay null.
            if (!IsPerDiemExpenseDataObject(coreDataObject))
            {
                return;
            }

            _calculateManually = coreDataObject[FieldNames.Expenses.CalculateManually];
            _calculateManually.ValueChanged += CalculateManuallyValueChanged;
            _coreDataObject = coreDataObject;
        }

        private void CalculateManuallyValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Batched changes are ignored, and the handler's own write below is wrapped in
            // BatchChange.
            if (eventArgs.Batched)
            {
                return;
            }

            var changedCalculateManually = _calculateManually.GetValue<bool?>();
            // Null and true leave the flag alone; only an explicit false starts the rewrite.
            if (changedCalculateManually != null && changedCalculateManually == false)
            {
                // The flag becomes true only when the company always computes manually; any other type
                // keeps it false.
                var fixedDietNullBased = _session.Settings.Expenses.PerDiemCalculationType == PerDiemComputationType.AlwaysComputedManually;

                // Example: with AlwaysComputedManually configured, unchecking sets the flag back
                // to true; with any other type it is written false again, so nothing visibly
                // changes.
                _coreDataObject.BatchChange(()=>
                {
                    _coreDataObject[FieldNames.Expenses.CalculateManually].SetValue(fixedDietNullBased);
                });
            }
        }

        private bool IsPerDiemExpenseDataObject(ICoreDataObject coreDataObject)
        {
            return  coreDataObject.GetExpensesTypeFromCoreDataObject() == ExpensesType.PerDiem;
        }
    }
}

/*
 * Mirrors the internal sum into the external sum for expenses billed externally, and zeroes the
 * external sum when billing is turned off. OnDataObjectSet caches the three fields and subscribes
 * to changes of the internal sum and the externally billed flag. Neither handler checks the
 * Batched flag, so batched changes also trigger the copy or the reset.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using DorvaLin.Core.DSL.ViewModel.Data.Util;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Listener;

    using LorleRix.DomainEntity;
    using LorleRix.Backend.Server;

    /// <summary>
    /// Initiates the assignment of the internal sum field value to the external sum field value
    /// of per diem and receipt expenses that are billed externally, and clears the external sum
    /// when an expense is no longer billed externally.
    /// </summary>
    [CoreDataObjectListener(objectTypeName:"ITDSPESEN", EditingOnly = true)]
    public class ExpensesTurnoverConsistencyCheckListener : CoreDataObjectListenerBase
    {
        private ICoreDataObject _coreDataObject;
        private ICoreField _internalSumField;
        private ICoreField _externalBilledField;
        private ICoreField _externalSumField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;

            _internalSumField = _coreDataObject[FieldNames.Expenses.InternalSum];
            _externalBilledField = _coreDataObject[FieldNames.Expenses.ExternallyBilled];
            _externalSumField = _coreDataObject[FieldNames.Expenses.ExternalSum];

            _internalSumField.ValueChanged += OnInternalSumChanged;
            _externalBilledField.ValueChanged += OnExternalBilledChanged;
        }

        private void OnInternalSumChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (IsBilledExternally())
            {
                TakeOverInternalSum();
            }
        }

        private void OnExternalBilledChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (IsBilledExternally())
            {
                TakeOverInternalSum();
            }
            else
            {
                ClearExternalSum();
            }
        }

        private bool IsBilledExternally()
        {
            // A null flag counts as not billed.
            return _externalBilledField.GetValue<bool?>() ?? false;
        }

        private void TakeOverInternalSum()
        {
            var expensesType = _coreDataObject.GetExpensesTypeFromCoreDataObject();
            // Only per diem and receipt expenses are copied; travel external sums are computed by
            // ExpensesTravelExternalSumCalculationListener.
            if (expensesType != ExpensesType.PerDiem
                    && expensesType != ExpensesType.Receipt)
            {
                return;
            }

            decimal? internalSum = _internalSumField.GetValue<decimal?>();
            // A null internal sum leaves the external sum unchanged. The value is copied as is,
            // without the scale rounding that ExpensesReceiptCalculationListener applies to
            // receipts.
            if (internalSum != null)
            {
                _coreDataObject.BatchChange(
                    () => _externalSumField.SetValue(internalSum));
            }
        }

        private void ClearExternalSum()
        {
            // Every expense type except travel is reset to zero, including types that
            // TakeOverInternalSum does not copy.
            if (_coreDataObject.GetExpensesTypeFromCoreDataObject() != ExpensesType.Travel)
            {
                _coreDataObject.BatchChange(
                    () => _externalSumField.SetValue<decimal?>(default(decimal)));
            }
        }
    }
}

/*
 * Decides whether the external sum of a per-diem expense is read-only by combining the externally
 * billed flag, the manual calculation flag and the external billing timestamp, all three listed as
 * dependencies.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.expenses.conditions.IsExternalSumReadOnlyCondition")]
    public class ExpensesPerDiemIsExternalSumReadOnlyConditionHandler : FieldListeningConditionHandlerBase
    {
        protected override bool CalculateConditionResult(ICoreDataObject dataObject, IProgressTracker progressTracker)
        {
            // Without a data object the condition does not hold.
            if (dataObject == null)
                return false;

            var externallyBilled = dataObject[FieldNames.Expenses.ExternallyBilled]?.GetValue<bool?>();
            // A missing field, a null value or false all count as not externally billed and make
            // the sum read-only at once.
            if (!externallyBilled.GetValueOrDefault())
                return true;

            var calculatedManually = dataObject[FieldNames.Expenses.CalculateManually]?.GetValue<bool?>() ?? false;
            var externalBilledTimestampSet = dataObject[FieldNames.Expenses.ExternalBilledTimestamp]?.GetValue<DateTime?>() != null;

            // An externally billed record stays read-only only while no billing timestamp is set
            // and manual calculation is off; setting either one turns the result false.
            return !externalBilledTimestampSet && !calculatedManually;
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Expenses.ExternallyBilled,
                                                                        FieldNames.Expenses.CalculateManually,
                                                                        FieldNames.Expenses.ExternalBilledTimestamp
                                                                    };
    }
}

/*
 * Holds while a per-diem expense has no external billing timestamp, depending on that one field.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.expenses.conditions.NotExternalBilledEnabledCondition")]
    public class ExpensesPerDiemNotExternalBilledEnabledConditionHandler : FieldListeningConditionHandlerBase
    {
        protected override bool CalculateConditionResult(ICoreDataObject dataObject, IProgressTracker progressTracker)
        {
            // A null data object yields false, unlike the missing-field case below.
            if (dataObject == null)
                return false;

            // The indexer result itself may be null here, which is why it is checked before
            // GetValue is called.
            var externalBilledTimestamp = dataObject[FieldNames.Expenses.ExternalBilledTimestamp];

            // Three outcomes: an absent field gives true, a present field with a null value gives
            // true, and any set timestamp gives false.
            return externalBilledTimestamp == null
                       ? true
                       : externalBilledTimestamp.GetValue<DateTime?>() == null;
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                        {
                                                                            FieldNames.Expenses.ExternalBilledTimestamp
                                                                        };
    }
}

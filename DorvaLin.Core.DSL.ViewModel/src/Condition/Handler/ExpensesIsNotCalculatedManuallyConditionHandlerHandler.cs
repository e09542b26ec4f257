/*
 * Holds when an expenses record is not marked as manually calculated, depending only on the
 * CalculateManually field it lists.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.expenses.conditions.IsNotCalculatedManuallyCondition")]
    public class ExpensesIsNotCalculatedManuallyConditionHandlerHandler : FieldListeningConditionHandlerBase
    {
        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
            // An unset flag reads as false before negation, so null gives true, true gives false
            // and false gives true.
            return !(coreDataObject[FieldNames.Expenses.CalculateManually].GetValue<bool?>() ?? false);
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Expenses.CalculateManually
                                                                    };
    }
}

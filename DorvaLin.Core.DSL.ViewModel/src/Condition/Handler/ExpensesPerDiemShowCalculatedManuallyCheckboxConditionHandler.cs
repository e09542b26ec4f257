/*
 * Decides whether the per-diem "calculated manually" checkbox is shown by combining the session's
 * per-diem computation setting with the record's CalculateManually field, which is the field this
 * handler listens to.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.expenses.conditions.ShowCalculatedManuallyCheckboxCondition")]
    public class ExpensesPerDiemShowCalculatedManuallyCheckboxConditionHandler : FieldListeningConditionHandlerBase
    {
        private readonly ISession _session;

        /// <summary>
        /// Only this one field is listened to; the session setting is instead read anew on each
        /// evaluation.
        /// </summary>
        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Expenses.CalculateManually
                                                                    };

        public ExpensesPerDiemShowCalculatedManuallyCheckboxConditionHandler(ISession session)
        {
            _session = session;
        }

        protected override bool CalculateConditionResult(ICoreDataObject dataObject, IProgressTracker progressTracker)
        {
            // A null data object yields false before any session setting is read.
            if (dataObject == null)
                return false;

            // When settings force manual calculation the checkbox is always shown.
            if(_session.Settings.Expenses.PerDiemCalculationType == PerDiemComputationType.AlwaysComputedManually)
                return true;

            // With DecidePerDataSet, this is true, so the result below is false even when the
            // field holds true.
            var isNotForced = _session.Settings.Expenses.PerDiemCalculationType == PerDiemComputationType.DecidePerDataSet;
            // A missing field or a null value counts as false.
            var calculateManually = dataObject[FieldNames.Expenses.CalculateManually]?.GetValue<bool?>() ?? false;

            // Otherwise it is shown only when the record is calculated manually and the setting is
            // not DecidePerDataSet.
            return calculateManually && !isNotForced;
        }
    }
}

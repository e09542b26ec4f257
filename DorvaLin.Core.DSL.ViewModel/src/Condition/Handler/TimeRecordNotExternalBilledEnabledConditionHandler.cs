/*
 * Condition that holds while a time record has no external billed timestamp, and it listens only
 * to that field.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
	[HandlerForCondition("de.zaldetor.smartdesign.app.time.conditions.NotExternalBilledEnabledCondition")]
	public sealed class TimeRecordNotExternalBilledEnabledConditionHandler : FieldListeningConditionHandlerBase
	{
        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
		{
            // The null-conditional makes a missing field count the same as an empty timestamp, so
            // either case yields true.
            var externalBilledTime = coreDataObject[FieldNames.TimeRecord.ExternalBilledTimestamp]?.GetValue<System.DateTime?>();

            return (externalBilledTime == null);
		}

        protected override IEnumerable<FieldName> Fields { get; } = new[]
            {
                FieldNames.TimeRecord.ExternalBilledTimestamp,
            };
	}
}

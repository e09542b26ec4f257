/*
 * Condition that holds only when a time record has neither an internal nor an external billed
 * timestamp, and never for a saved record whose type equals the configured holiday type. The
 * holiday type is read from the session settings once in the constructor, so a later change to the
 * settings doesn't reach an existing handler. Fields lists the type field and both timestamps.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
	[HandlerForCondition("de.zaldetor.smartdesign.app.time.conditions.NeitherInternalNorExternalBilledEnabledCondition")]
	public sealed class TimeRecordNeitherInternalNorExternalBilledEnabledConditionHandler : FieldListeningConditionHandlerBase
	{
		private readonly string _typeForHoliday;

		protected override IEnumerable<FieldName> Fields { get; } = new[]
			{
				FieldNames.GwsType,
				FieldNames.TimeRecord.InternalBilledTimestamp,
				FieldNames.TimeRecord.ExternalBilledTimestamp,
			};

		public TimeRecordNeitherInternalNorExternalBilledEnabledConditionHandler(ISession session)
		{
			_typeForHoliday = session.Settings.TimeRecording.TypeForHoliday;
		}

		protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
		{
			// New records skip the type check, so a new holiday record is judged by its timestamps
			// alone. The comparison ignores case, and an empty or null type never matches.
			if (!coreDataObject.IsNew)
			{
				string type = coreDataObject.TypeStatus.DatabaseLanguageType;
				if (!string.IsNullOrEmpty(type) && type.Equals(_typeForHoliday, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			var internalBilledTime = coreDataObject[FieldNames.TimeRecord.InternalBilledTimestamp].GetValue<DateTime?>();
			var externalBilledTime = coreDataObject[FieldNames.TimeRecord.ExternalBilledTimestamp].GetValue<DateTime?>();

			// Example: internal null and external set gives false; both null gives true.
			return (!internalBilledTime.HasValue && !externalBilledTime.HasValue);
		}
	}
}

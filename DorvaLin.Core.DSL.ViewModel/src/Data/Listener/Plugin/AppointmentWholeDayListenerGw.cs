/*
 * Corrects whole-day APPOINTMENT times for the Gw backend. After load, times that are not at
 * midnight are shifted by the local UTC offset so that they land on midnight. Before save,
 * midnight times are shifted back by the same offset. The start and end fields and the midnight
 * and initial-fix helpers come from AppointmentWholeDayListenerBase.
 */
using System;
using DorvaLin.Core.Base.Utils;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("APPOINTMENT", Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
	public class AppointmentWholeDayListenerGw : AppointmentWholeDayListenerBase
	{
		protected override void FixTimesForWholeDayAppointmentInitially(ICoreDataObject coreDataObject)
		{
			// The offset correction runs before the base class's initial fixes, so those fixes see
			// the corrected values.
			FixWholeDayTimeOffsetAfterLoad(StartField);
			FixWholeDayTimeOffsetAfterLoad(EndField);

			FixStartTimeInitially();
			FixEndTimeInitially();
		}

		private void FixWholeDayTimeOffsetAfterLoad(ICoreField timeField)
		{
			var time = timeField.GetValue<DateTime?>();

			if (time == null)
			{
				return;
			}

			if (!time.Value.IsAtMidnight())
			{
				// For example, in UTC+2 a loaded 02:00 becomes 00:00 in UTC and is then relabelled
				// as Local.
				time = DateTime.SpecifyKind(time.Value.ToUniversalTime(), DateTimeKind.Local);
				timeField.SetValue(time.Value);
			}
		}

		private void FixWholeDayTimeOffsetBeforeSave(ICoreField timeField)
		{
			var time = timeField.GetValue<DateTime?>();

			if (time == null)
			{
				return;
			}

			if (time.Value.IsAtMidnight())
			{
				// Midnight is read as UTC and converted; in UTC+2, 00:00 is saved as 02:00 local,
				// which reverses the load step.
				var timeUtcTime = DateTime.SpecifyKind(time.Value, DateTimeKind.Utc);
				var timeLocalTime = timeUtcTime.ToLocalTime();
				timeField.SetValue(timeLocalTime);
			}
		}

		protected override void FixTimesForWholeDayAppointmentBeforeSave(ICoreDataObject coreDataObject)
		{
			// The end is moved before the offset shift, so the shift applies to the moved value.
			MoveToNextMidnight(EndField);

			FixWholeDayTimeOffsetBeforeSave(StartField);
			FixWholeDayTimeOffsetBeforeSave(EndField);
		}
	}
}

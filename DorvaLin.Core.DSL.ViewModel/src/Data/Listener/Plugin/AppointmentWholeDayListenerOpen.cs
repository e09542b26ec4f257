/*
 * Corrects whole-day APPOINTMENT data for the Open backend. After load, the base class's start and
 * end fixes run first, and DURATION is then derived from the fixed times. Before save, only the
 * end is moved to the next midnight.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("APPOINTMENT", Backend = LorleRix.Backend.Server.XrmBackend.Open)]
	public class AppointmentWholeDayListenerOpen : AppointmentWholeDayListenerBase
	{
		protected override void FixTimesForWholeDayAppointmentInitially(ICoreDataObject coreDataObject)
		{
			FixStartTimeInitially();
			FixEndTimeInitially();

			FixDurationForWholeDayAppointments(coreDataObject);
		}

		/// <summary>
		/// Dauer eines Ganztagestermins von Start- und Endzeit ableiten
		/// </summary>
		/// <param name="coreDataObject"></param>
		private void FixDurationForWholeDayAppointments(ICoreDataObject coreDataObject)
		{
			var startTime = StartField.GetValue<DateTime?>();
			var endTime = EndField.GetValue<DateTime?>();

			// A missing start or end leaves DURATION unchanged.
			if (startTime == null || endTime == null)
			{
				return;
			}

			var durationField = coreDataObject[(FieldName)"DURATION"];

			// The added minute turns an end just before midnight into whole days. For example,
			// 00:00 to 23:59 on the same day gives 1, and 00:00 on day one to 23:59 on day three
			// gives 3.
			var diff = endTime.Value.Subtract(startTime.Value).Add(TimeSpan.FromMinutes(1D));
			var days = diff.TotalDays;

			durationField.SetValue((decimal)days);
		}

		protected override void FixTimesForWholeDayAppointmentBeforeSave(ICoreDataObject coreDataObject)
		{
			MoveToNextMidnight(EndField);
		}
	}
}

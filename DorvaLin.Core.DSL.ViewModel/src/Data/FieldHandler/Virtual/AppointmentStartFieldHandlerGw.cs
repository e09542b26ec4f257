using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	/// <summary>
	/// Start time handler used only for the GroupWise backend; the Open backend has its own
	/// variant.
	/// </summary>
	[VirtualFieldHandler(Backend = XrmBackend.Gw)]
	public class AppointmentStartFieldHandlerGw : AppointmentTimeFieldHandlerBase
	{
		public override FieldName FieldName => FieldNames.Appointment.Start;

		protected override DateTime ConvertFromWholeDayDatabaseValue(DateTime databaseDateTime)
		{
			// GW database value contains dates (at 00:00:00) in UTC. However, to be consistent with open
			// database value (which contains start date at actual server time zone, that is, 08:00:00), 
			// the GW backend outputs date in client's time zone, which can shift it to previous date!
			DateTime databaseOrShiftedDateTime = ShiftUtcMidnightToLocalMidnight(databaseDateTime);

			// If shifting did not land on midnight the stored value was not a UTC midnight, so
			// only its date part is kept.
			return
				!databaseOrShiftedDateTime.TimeOfDay.Equals(TimeSpan.Zero)
					? databaseDateTime.Date
					: databaseOrShiftedDateTime;
		}

		protected override DateTime ConvertToWholeDayDatabaseValue(DateTime dateTime)
		{
			// Unfortunately WholeDay handling across FieldHandlers of Start and End waste too much time to generalize,
			// so we have this considerable code duplication
			DateTime localMidnight = dateTime.Date;
			// Reverses ConvertFromWholeDayDatabaseValue so a whole-day start round-trips to the
			// same calendar date.
			return ShiftLocalMidnightToUtcMidnight(localMidnight);
		}
	}
}

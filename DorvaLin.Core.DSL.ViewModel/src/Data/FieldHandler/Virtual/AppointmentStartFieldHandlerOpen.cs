using System;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	/// <summary>
	/// Start time handler used only for the Open backend; it must also accept GroupWise-style UTC
	/// midnights.
	/// </summary>
	[VirtualFieldHandler(Backend = XrmBackend.Open)]
	public class AppointmentStartFieldHandlerOpen : AppointmentTimeFieldHandlerBase
	{
		public override FieldName FieldName => FieldNames.Appointment.Start;

		protected override DateTime ConvertFromWholeDayDatabaseValue(DateTime databaseDateTime)
		{
			// Open Service database value always contains proper date at 00:00:00 (i.e. non-UTC, but local time)
			if (databaseDateTime.TimeOfDay.Equals(TimeSpan.Zero))
				return databaseDateTime;

			// GW database value contains dates (at 00:00:00) in UTC. However, to be consistent with open
			// database value (which contains start date at actual server time zone, that is, 08:00:00), 
			// the GW backend outputs date in client's time zone, which can shift it to previous date!
			DateTime databaseOrShiftedDateTime = ShiftUtcMidnightToLocalMidnight(databaseDateTime);

			// Same fallback as the GroupWise handler: a value that is neither local nor UTC
			// midnight is cut to its date.
			return
				!databaseOrShiftedDateTime.TimeOfDay.Equals(TimeSpan.Zero)
					? databaseDateTime.Date
					: databaseOrShiftedDateTime;
		}

		/// <summary>
		/// Writes the same UTC-midnight form as the GroupWise handler, so both backends store whole
		/// days alike.
		/// </summary>
		protected override DateTime ConvertToWholeDayDatabaseValue(DateTime dateTime)
		{
			// Unfortunately WholeDay handling across FieldHandlers of Start and End waste too much time to generalize,
			// so we have this considerable code duplication
			DateTime localMidnight = dateTime.Date;
			return ShiftLocalMidnightToUtcMidnight(localMidnight);
		}
	}
}

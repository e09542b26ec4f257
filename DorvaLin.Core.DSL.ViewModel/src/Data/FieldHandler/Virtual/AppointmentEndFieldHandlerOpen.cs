/*
 * Converts the end of whole-day appointments for the Open backend. Reading turns a stored value
 * into the local midnight after the last day. Writing rounds the end up to midnight, shifts it to
 * UTC midnight, and stores it one minute earlier.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using System;
using LorleRix.Backend.Server;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class AppointmentEndFieldHandlerOpen : AppointmentTimeFieldHandlerBase
    {
        public override FieldName FieldName => FieldNames.Appointment.End;

        protected override DateTime ConvertFromWholeDayDatabaseValue(DateTime databaseDateTime)
        {
            // USSs 0000235: bei allen neuen ganztägigen Terminen, auch laut Design, End wird als DatabaseValue 00:00 Uhr am folgenden Ganztag gespeichert
            if (databaseDateTime.TimeOfDay.Equals(TimeSpan.Zero))
            {
                // A stored value that is already at midnight is returned as it is, without the
                // UTC-to-local shift.
                return databaseDateTime;
            }

            // Any other stored value is shifted first. If the result is not at midnight, it is
            // rounded up to the next day's midnight, so 13:00 on Tuesday becomes Wednesday 00:00.
            var dateTime = ShiftUtcMidnightToLocalMidnight(databaseDateTime);

            if (!dateTime.TimeOfDay.Equals(TimeSpan.Zero))
            {
                return dateTime.Date.AddDays(1);
            }

            return dateTime;
        }

        protected override DateTime ConvertToWholeDayDatabaseValue(DateTime dateTime)
        {
            // A non-midnight end is first rounded up to the next midnight; for example, 09:30 on
            // Friday becomes Saturday 00:00. That value is then shifted to UTC midnight and stored
            // one minute before the shifted value.
            return ShiftLocalMidnightToUtcMidnight(dateTime.TimeOfDay.Equals(TimeSpan.Zero) ? dateTime : dateTime.Date.AddDays(1)).AddMinutes(-1);
        }
    }
}

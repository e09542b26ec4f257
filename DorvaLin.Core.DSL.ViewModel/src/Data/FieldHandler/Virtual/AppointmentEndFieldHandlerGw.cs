/*
 * Converts the end of whole-day appointments for the Gw backend between stored values and local
 * values. It shifts between UTC midnight and local midnight and treats the end as the midnight
 * after the last day.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class AppointmentEndFieldHandlerGw : AppointmentTimeFieldHandlerBase
    {
        public override FieldName FieldName => FieldNames.Appointment.End;

        /// <summary>
        /// After shifting, any time other than midnight is rounded up to the next day's midnight.
        /// For example, 13:00 on Tuesday becomes Wednesday 00:00.
        /// </summary>
        protected override DateTime ConvertFromWholeDayDatabaseValue(DateTime databaseDateTime)
        {
            var dateTime = ShiftUtcMidnightToLocalMidnight(databaseDateTime);

            if (!dateTime.TimeOfDay.Equals(TimeSpan.Zero))
            {
                return dateTime.Date.AddDays(1);
            }

            return dateTime;
        }

        protected override DateTime ConvertToWholeDayDatabaseValue(DateTime dateTime)
        {
            // A non-midnight end is rounded up to the next midnight before being shifted to UTC
            // midnight, so 09:30 on Friday is stored as Saturday's midnight.
            return ShiftLocalMidnightToUtcMidnight(dateTime.TimeOfDay.Equals(TimeSpan.Zero) ? dateTime : dateTime.Date.AddDays(1));
        }
    }
}

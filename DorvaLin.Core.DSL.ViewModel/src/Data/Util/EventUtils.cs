/*
 * Holds link attribute names and fixed indices for event registrations. It also builds the
 * description text for an event's time span through a date formatter and a resource format string.
 * Spans that end exactly at midnight of the next day are shown without an end.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class EventUtils
    {
        public const string LinkAttributeEventToRegistration = "EV_REGISTRATION";
        public const string LinkAttributeEventAppointmentToRegistration = "EV_APP_REG";
        public const string LinkAttributeRegistrationToAppointmentRegistration = "EV_REG_APP_REG";
        public const string LinkAttributeEventToEventAppointment = "EV_APPOINTMENT";

        public const int RegistrationTypeEventIndex = 0; // Hard-coded to index 0, it is only used for Events
        public const int RegistrationTypeAppointmentIndex = 1; // Hard-coded to index 1, it is only used for Appointments
        public const int RegistrationStateOpenIndex = 0; // Hard-coded to the value 0, as this means "open" in business logic

        /// <summary>
        /// Returns null if either bound is missing. A span from 20:00 to 00:00 the next day shows
        /// only the start date and start time; any other span goes through FormatInterval.
        /// </summary>
        public static string FormatDescriptionField(IDateFormatter dateFormatter, DateTime? startDt, DateTime? endDt)
        {
            bool EndsOnNextDay(DateTime startDateTime, DateTime endDateTime)
            {
                // Compares calendar dates only, so any start on one day and any end on the
                // following day qualify, regardless of the hours between them.
                return startDateTime.AddDays(1).Date == endDateTime.Date;
            }

            if (!startDt.HasValue || !endDt.HasValue)
            {
                return null;
            }

            // Both checks are needed: an end on the next day at 02:00 still uses the full interval
            // format.
            if (EndsOnNextDay(startDt.Value, endDt.Value) && endDt.Value.IsAtMidnight())
            {
                return string.Format(Strings.TimeFormatWithoutEndDate,
                    dateFormatter.FormatDateTime(startDt, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, false),
                    dateFormatter.FormatDateTime(startDt, DateTimeFormatOption.TimeOnly, DateTimeFormatLength.Short, false));
            }

            return dateFormatter.FormatInterval(startDt, endDt, false, true);
        }
    }
}

/*
 * Describes a request to the "type/appointment/conflicts" endpoint, built from a time interval, a
 * list of user ids and an appointment GUID. The constructor stores or flattens these inputs, and
 * the query-parameter placeholders name this class's public properties.
 */
using System;
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/appointment/conflicts")]
    [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
    [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
    [QueryParameter("user-oids", "{OidListString}")]
    [QueryParameter("gguid", "{AppointmentGuid}")]
    public class ConflictingAppointmentsRestCall : XrmRestCall<DataObjectList>
    {
        private readonly DateTime _intervalEndDateTime;
        private readonly DateTime _intervalStartDateTime;

        public GUID AppointmentGuid { get; }

        /// <summary>
        /// The interval is kept as a DateTime and formatted on every read, so both ends always go
        /// through the same backend UTC formatter.
        /// </summary>
        public string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEndDateTime);

        public string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStartDateTime);

        public string OidListString { get; }

        public ConflictingAppointmentsRestCall(DateTime intervalStartDateTime, DateTime intervalEndDateTime, IEnumerable<int> oids, GUID appointmentGuid)
        {
            AppointmentGuid = appointmentGuid;
            _intervalEndDateTime = intervalEndDateTime;
            _intervalStartDateTime = intervalStartDateTime;
            // The ids are joined with commas and no spaces, so 3, 7 and 12 become "3,7,12". An
            // empty sequence gives "".
            OidListString = string.Join(",", oids);
        }
    }
}

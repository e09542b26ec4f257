/*
 * Describes a query for appointments that conflict within a time interval for a set of users. The
 * constructor only stores the inputs, and each query parameter is filled from the property named
 * in its placeholder.
 */
using System;
using System.Collections.Generic;

using VelreRa.Attributes;
using VelreRa.Extensions;

using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall {
    [RestPath("type/appointment/conflicts")]
    [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
    [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
    [QueryParameter("user-oids", "{OidListString}")]
    [QueryParameter("gguid", "{AppointmentGuid}")]
    public class ConflictingAppointmentsRestCall : XrmRestCall<DataObjectList> {
        readonly DateTime _intervalEndDateTime;
        readonly DateTime _intervalStartDateTime;

        public GUID AppointmentGuid { get; }

        /// <summary>
        /// Formatted with ToUtcString on every read, so the stored DateTime values are converted
        /// only when these properties are read.
        /// </summary>
        public string IntervalEndDateTimeFormatted => _intervalEndDateTime.ToUtcString();

        public string IntervalStartDateTimeFormatted => _intervalStartDateTime.ToUtcString();

        public string OidListString { get; }

        public ConflictingAppointmentsRestCall(
            DateTime intervalStartDateTime,
            DateTime intervalEndDateTime,
            IEnumerable<int> oids,
            GUID appointmentGuid) {
            AppointmentGuid = appointmentGuid;
            _intervalEndDateTime = intervalEndDateTime;
            _intervalStartDateTime = intervalStartDateTime;
            // Joins the ids with commas, so 3, 7 and 12 become "3,7,12". An empty sequence gives
            // an empty string, and a null one makes string.Join throw ArgumentNullException.
            OidListString = string.Join<int>(",", oids);
        }
    }
}

/*
 * Describes a request for the appointments that conflict with a time interval, for a set of
 * permission owners and one appointment guid. The constructor keeps the raw start and end times
 * and joins the owner ids once. The path and query attributes refer to the public properties by
 * name, so the interval bounds are formatted as backend UTC strings each time they are read.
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
    public class GetConflictingAppointmentsRestCall : XrmRestCall<DataObjectList>
    {
        private readonly DateTime _intervalEndDateTime;
        private readonly DateTime _intervalStartDateTime;

        public GetConflictingAppointmentsRestCall(DateTime startTime, DateTime endTime, IEnumerable<int> permissionOwnerIds, GUID appointmentGuid)
        {
            AppointmentGuid = appointmentGuid;
            _intervalEndDateTime = endTime;
            _intervalStartDateTime = startTime;
            // For owner ids 3, 7 and 12 this gives "3,7,12"; an empty sequence gives an empty
            // string.
            OidListString = string.Join(",", permissionOwnerIds);
        }

        public GUID AppointmentGuid { get; }

        public string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEndDateTime);

        public string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStartDateTime);

        public string OidListString { get; }
    }
}

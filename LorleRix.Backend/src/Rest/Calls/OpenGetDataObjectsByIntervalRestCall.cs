using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Utils;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/list")]
    [QueryParameter("fields","{FieldsString}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
    [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
    [QueryParameter("order-by", "{OrderByString}")]
    public class OpenGetDataObjectsByIntervalRestCall : GetDataObjectListRestCallBase
    {
        public OpenGetDataObjectsByIntervalRestCall(ITeamFilterSerializer teamFilterSerializer, string objectTypeName, DateTime intervalStart, DateTime intervalEnd) :base(teamFilterSerializer)
        {
            ObjectTypeName = objectTypeName;
            // Only this exact, case-sensitive type name takes the date-only path. Every other type
            // keeps the given times.
            if (objectTypeName == "TODO")
            {
                IntervalStartDateTime = ConvertIntervalTimeToDateOnly(intervalStart);
                IntervalEndDateTime = ConvertIntervalTimeToDateOnly(intervalEnd);
            }
            else
            {
                IntervalStartDateTime = intervalStart;
                IntervalEndDateTime = intervalEnd;
            }
        }

        /// <summary>
        /// The value is relabeled as UTC without being converted, cut to midnight, then converted
        /// to local time. For example, 23:30 on some day becomes 00:00 UTC that day, which is 02:00
        /// local in a UTC+2 zone. An input already marked Local therefore loses its offset before
        /// truncation.
        /// </summary>
        private DateTime ConvertIntervalTimeToDateOnly(DateTime dateTime)
        {
            var utcDateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return utcDateTime.Date.ToLocalTime();
        }

        public DateTime IntervalEndDateTime { get; set; }

        private string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(IntervalEndDateTime);
        public DateTime IntervalStartDateTime { get; set; }

        private string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(IntervalStartDateTime);
    }
}

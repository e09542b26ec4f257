using VelreRa.Attributes;
using VelreRa.Extensions;
using System;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectTypeName}/list"),
    QueryParameter("fields", "{FieldsString}"),
    QueryParameter("team-filter", "{TeamFilterString}"),
    QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}"),
    QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}"),
    QueryParameter("order-by", "{OrderByString}")]
    public class OpenGetDataObjectsByIntervalRestCall : GetDataObjectListRestCallBase
    {
        public DateTime IntervalEndDateTime { get; set; }

        private string IntervalEndDateTimeFormatted => IntervalEndDateTime.ToUtcString();

        public DateTime IntervalStartDateTime { get; set; }

        private string IntervalStartDateTimeFormatted => IntervalStartDateTime.ToUtcString();

        /// <param name="teamFilterStringBuilder">TeamFilter builder.</param>
        /// <param name="objectTypeName">The object type name.</param>
        /// <param name="intervalStart">Start date</param>
        /// <param name="intervalEnd">End date</param>
        public OpenGetDataObjectsByIntervalRestCall(ITeamFilterStringBuilder teamFilterStringBuilder, string objectTypeName, DateTime intervalStart, DateTime intervalEnd) : base(teamFilterStringBuilder)
        {
            ObjectTypeName = objectTypeName;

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
        /// The clock value is relabelled as UTC without shifting, cut to 00:00 UTC and turned into
        /// local time. Example: 23:30 becomes 00:00 UTC of that day, which is 02:00 that day in a
        /// UTC+2 zone and 19:00 the previous day in UTC-5.
        /// </summary>
        private DateTime ConvertIntervalTimeToDateOnly(DateTime dateTime)
        {
            var utcTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return utcTime.Date.ToLocalTime();
        }

    }
}

/*
 * Lists objects of one type within a date interval. Object type, fields, team filter and ordering
 * come from the base class. The interval bounds are stored exactly as given.
 */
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
    public class GwGetDataObjectsByIntervalRestCall : GetDataObjectListRestCallBase
    {
        /// <summary>
        /// The bounds are also publicly settable, so they can be changed after construction. The
        /// formatted strings are computed on each read, so the query always uses the latest values.
        /// </summary>
        public GwGetDataObjectsByIntervalRestCall(ITeamFilterSerializer teamFilterSerializer, string objectTypeName, DateTime intervalStart, DateTime intervalEnd) :base(teamFilterSerializer)
        {
            ObjectTypeName = objectTypeName;
            IntervalStartDateTime = intervalStart;
            IntervalEndDateTime = intervalEnd;
        }

        public DateTime IntervalEndDateTime { get; set; }

        /// <summary>
        /// Private, yet named by the interval query-parameter placeholders.
        /// </summary>
        private string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(IntervalEndDateTime);
        public DateTime IntervalStartDateTime { get; set; }

        private string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(IntervalStartDateTime);
    }
}

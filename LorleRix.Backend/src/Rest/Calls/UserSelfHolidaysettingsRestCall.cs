/*
 * Fetches the current user's public holidays for an interval, with both bounds sent as backend UTC
 * strings and an optional ETag.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("user/self/holidaysettings")]
    [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
    [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
    public class UserSelfHolidaysettingsRestCall : XrmRestCall<PublicHolidayCollection>, IETagRestCall
    {
        private readonly DateTime _intervalEndDateTime;
        private readonly DateTime _intervalStartDateTime;

        /// <summary>
        /// Not set by the constructor; assign it before sending to supply an ETag.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }

        public string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEndDateTime);

        public string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStartDateTime);

        /// <summary>
        /// The bounds are readonly, so the interval is fixed once the call is created.
        /// </summary>
        public UserSelfHolidaysettingsRestCall(DateTime intervalStartDateTime, DateTime intervalEndDateTime)
        {
            _intervalStartDateTime = intervalStartDateTime;
            _intervalEndDateTime = intervalEndDateTime;
        }
    }
}

/*
 * Fetches the current user's holiday settings for a time interval as a PublicHolidayCollection,
 * with an optional ETag value. Both interval ends are formatted as backend UTC strings when the
 * query parameters are read.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("user/self/holidaysettings")]
    [QueryParameter("interval-start", "{IntervalStart}")]
    [QueryParameter("interval-end", "{IntervalEnd}")]
    public class GetPublicHolidaysRestCall : XrmRestCall<PublicHolidayCollection>, IETagRestCall
    {
        private readonly DateTime _intervalStart;
        private readonly DateTime _intervalEnd;
        public string IfNoneMatchEtag { get; set; }
        public string IntervalStart => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStart);
        public string IntervalEnd => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEnd);

        public GetPublicHolidaysRestCall(DateTime intervalStart, DateTime intervalEnd)
        {
            // SpecifyKind only relabels the value as UTC without converting it, so a local 08:00
            // stays 08:00 and is then treated as UTC.
            _intervalStart = DateTime.SpecifyKind(intervalStart, DateTimeKind.Utc);
            _intervalEnd = DateTime.SpecifyKind(intervalEnd, DateTimeKind.Utc);
        }
    }
}

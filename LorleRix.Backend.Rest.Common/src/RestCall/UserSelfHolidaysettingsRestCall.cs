/*
 * Fetches the current user's public holidays for a date interval, sending both ends formatted by
 * ToUtcString as query values. It carries the IfNoneMatchEtag that IETagRestCall requires.
 */
using System;
using VelreRa.Attributes;
using VelreRa.Extensions;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/user/self/holidaysettings")]
    [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
    [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
    public class UserSelfHolidaysettingsRestCall : XrmRestCall<PublicHolidayCollection>, IETagRestCall
    {
        public UserSelfHolidaysettingsRestCall(DateTime intervalStartDateTime, DateTime intervalEndDateTime)
        {
            this._intervalStartDateTime = intervalStartDateTime;
            this._intervalEndDateTime = intervalEndDateTime;
        }

        public string IfNoneMatchEtag { get; set; }

        private readonly DateTime _intervalEndDateTime;
        private readonly DateTime _intervalStartDateTime;

        /// <summary>
        /// The formatted properties are what the query templates name, while the raw DateTime
        /// fields stay private.
        /// </summary>
        public string IntervalEndDateTimeFormatted
        {
            get
            {
                return _intervalEndDateTime.ToUtcString();
            }
        }

        public string IntervalStartDateTimeFormatted
        {
            get
            {
                return _intervalStartDateTime.ToUtcString();
            }
        }
    }
}

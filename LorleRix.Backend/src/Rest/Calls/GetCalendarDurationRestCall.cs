/*
 * POSTs a start date and an end date as JSON to the calendar duration route and reads a
 * CalendarDuration. The body is rebuilt on every read of PostBody, with both dates formatted by
 * FormatAsBackendLocalDateTimeString.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("calendar/duration")]
    [HttpMethodPost(nameof(PostBody))]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    public class GetCalendarDurationRestCall : XrmRestCall<CalendarDuration>
    {
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;

        public JObject PostBody => GeneratePostBody();

        public GetCalendarDurationRestCall(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate;
            _endDate = endDate;
        }

        private JObject GeneratePostBody()
        {
            return new JObject
            {
                { "startDate", _startDate.FormatAsBackendLocalDateTimeString() },
                { "endDate", _endDate.FormatAsBackendLocalDateTimeString() }
            };
        }
    }
}

using System.Globalization;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace LorleRix.Backend.Rest.Common.Util
{
    public static class DateTimeComparisonFilterExtensions
    {
        /// <summary>
        /// The filter's date as the backend reads it in a filter text, in UTC, e.g.
        /// 2024-03-05T16:30:00Z (an unspecified kind counts as local time); NULL without a value.
        /// </summary>
        public static string ValueString(this DateTimeComparisonFilter filter)
        {
            return filter.Value.HasValue
                ? filter.Value.Value.ToUniversalTime().ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture)
                : "NULL";
        }
    }
}

/*
 * Wraps a duration as an immutable double, with JSON handled by its own converter.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(CalendarDurationConverter))]
    public class CalendarDuration
    {
        public double Value { get; }

        public CalendarDuration(double value)
        {
            Value = value;
        }
    }
}

/*
 * Wraps an auto-number string that is compared by value and serialized through its own converter.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(AutoNumberConverter))]
    public class AutoNumber
    {
        public string Value { get; }

        public AutoNumber(string value)
        {
            // Empty strings are stored as null, so AutoNumber("") equals AutoNumber(null) and both
            // hash to 0.
            Value = !string.IsNullOrEmpty(value) ? value : null;
        }

        public override bool Equals(object obj)
        {
            var autoNumber = obj as AutoNumber;
            return autoNumber != null && string.Equals(autoNumber.Value, Value);
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }
    }
}

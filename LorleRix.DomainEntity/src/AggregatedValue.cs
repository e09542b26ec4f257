/*
 * Wraps a single value of any type, set once at construction.
 */
namespace LorleRix.DomainEntity
{
    public class AggregatedValue
    {
        public object Value { get; }

        public AggregatedValue(object value)
        {
            Value = value;
        }
    }
}

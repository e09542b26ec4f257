using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Dates
{
    /// <summary>
    /// The start and end fields of an object type with a time interval, and whether they hold dates
    /// without a time of day.
    /// </summary>
    public class IntervalFields
    {
        public FieldName StartFieldName { get; }

        public FieldName EndFieldName { get; }

        public bool DateOnly { get; }

        public IntervalFields(FieldName startFieldName, FieldName endFieldName, bool dateOnly)
        {
            StartFieldName = startFieldName;
            EndFieldName = endFieldName;
            DateOnly = dateOnly;
        }
    }
}

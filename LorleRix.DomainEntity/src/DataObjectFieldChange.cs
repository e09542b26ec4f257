/*
 * Describes one changed field: its name and, when known, the value it had before. The one-argument
 * constructor marks the old value as absent.
 */
namespace LorleRix.DomainEntity
{
    public class DataObjectFieldChange
    {
        public FieldName FieldName { get; }
        public bool HasOldValue { get; }
        public object OldValue { get; }

        public DataObjectFieldChange(FieldName fieldName)
        {
            FieldName = fieldName;
            HasOldValue = false;
        }

        public DataObjectFieldChange(FieldName fieldName, object oldValue)
        {
            FieldName = fieldName;
            OldValue = oldValue;
            HasOldValue = true;
        }
    }
}

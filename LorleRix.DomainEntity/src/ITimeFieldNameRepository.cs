/*
 * Looks up the start and end date field names for an object type.
 */
namespace LorleRix.DomainEntity
{
    public interface ITimeFieldNameRepository
    {
        FieldName StartDateFieldName(ObjectTypeName objectTypeName);
        FieldName EndDateFieldName(ObjectTypeName objectTypeName);
    }
}

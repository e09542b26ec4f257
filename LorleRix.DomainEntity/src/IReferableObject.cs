/*
 * Identifies an object by its GGUID string and its object type name.
 */
namespace LorleRix.DomainEntity
{
    public interface IReferableObject
    {
        string GGUID { get; }

        ObjectTypeName ObjectTypeName { get; }
    }
}

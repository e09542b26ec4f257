/*
 * Refers to an object by type, GGUID and ETag; unlike IReferableObject, its GGUID is a GUID.
 */
namespace LorleRix.DomainEntity
{
    public interface IReferableObjectTag
    {
        ObjectTypeName ObjectTypeName { get; }

        GUID GGUID { get; }

        string ETag { get; }
    }
}

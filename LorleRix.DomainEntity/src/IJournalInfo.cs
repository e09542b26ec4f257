/*
 * Identifies a journal by its GUID and ETag, both read-only.
 */
namespace LorleRix.DomainEntity
{
    public interface IJournalInfo
    {
        GUID GUID { get; }

        string ETag { get; }
    }
}

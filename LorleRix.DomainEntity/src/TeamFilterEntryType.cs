/*
 * Kinds of team filter entry: by Oid, by username, or a system entry.
 */
namespace LorleRix.DomainEntity
{
    public enum TeamFilterEntryType
    {
        ByOid,

        ByUsername,

        SystemEntry
    }
}

/*
 * Predefined team filter entries, numbered 0 to 4 in declaration order.
 */
namespace LorleRix.DomainEntity
{
    public enum TeamFilterSystemEntry
    {
        LoggedInUser,

        ExternalAccess,

        PublicRecords,

        SystemOnlyPersonalData,

        SystemOnlyMissingAccessRight
    }
}

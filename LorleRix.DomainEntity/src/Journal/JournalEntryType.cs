/*
 * Kinds of journal entry; Unknown comes first, so it is 0 and the default.
 */
namespace LorleRix.DomainEntity.Journal
{
    public enum JournalEntryType
    {
        Unknown,

        Create,

        Delete,

        Restore,

        Purge,

        ReplicateAgain,

        Command,

        Summary,

        FieldChange,

        TagAssigned,

        TagUnassigned,
    }
}

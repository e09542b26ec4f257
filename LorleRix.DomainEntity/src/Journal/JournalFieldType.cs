/*
 * Data types of journal fields, with separate Date, Datetime and Time members; Boolean is 0 and
 * the default.
 */
namespace LorleRix.DomainEntity.Journal
{
    public enum JournalFieldType
    {
        Boolean,

        Bytes,

        Currency,

        Date,

        Datetime,

        Decimal,

        Double,

        Guid,

        Integer,

        Long,

        String,

        StringList,

        StringTree,

        Time,

        TypeStatus
    }
}

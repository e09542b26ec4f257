/*
 * Lists the three kinds of query filter: Logic, Comparison and OpenSql.
 */
namespace LorleRix.DomainEntity.Query
{
    public enum QueryFilterType
    {
        Logic,
        Comparison,
        OpenSql
    }
}

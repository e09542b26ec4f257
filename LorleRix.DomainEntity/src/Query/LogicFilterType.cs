/*
 * How sub-filters are combined: all must match (And), or any one (Or).
 */
namespace LorleRix.DomainEntity.Query
{
    public enum LogicFilterType
    {
        And,
        Or
    }
}

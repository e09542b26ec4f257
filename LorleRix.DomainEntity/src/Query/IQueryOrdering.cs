/*
 * One sort key of a query: a field and its direction.
 */
namespace LorleRix.DomainEntity.Query
{
    public interface IQueryOrdering
    {
        FieldName Field { get; }

        SortOrderDirection Direction { get; }
    }
}

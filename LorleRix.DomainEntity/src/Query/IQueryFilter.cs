/*
 * A filter that tests a data object and can copy itself.
 */
namespace LorleRix.DomainEntity.Query
{
    public interface IQueryFilter
    {
        bool IsSatisfiedBy(IDataObject dataObject);

        IQueryFilter Clone();
    }
}

/*
 * Abstracts the branch field name; the implementations here return "GWBRANCH" or "BRANCH".
 */
namespace LorleRix.DomainEntity
{
    public interface IServerFieldNameProvider
    {
        string BranchDatabaseFieldName { get; }
    }
}

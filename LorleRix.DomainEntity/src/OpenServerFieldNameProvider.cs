/*
 * Supplies "BRANCH" as the name of the branch database field.
 */
namespace LorleRix.DomainEntity
{
    public class OpenServerFieldNameProvider : IServerFieldNameProvider
    {
        public string BranchDatabaseFieldName { get { return "BRANCH"; } }
    }
}

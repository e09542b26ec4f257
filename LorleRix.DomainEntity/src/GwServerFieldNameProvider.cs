/*
 * Supplies "GWBRANCH" as the name of the branch database field.
 */
namespace LorleRix.DomainEntity
{
    public class GwServerFieldNameProvider : IServerFieldNameProvider
    {
        public string BranchDatabaseFieldName { get { return "GWBRANCH"; } }
    }
}

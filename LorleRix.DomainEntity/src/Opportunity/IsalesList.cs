/*
 * A referable object that also carries a name.
 */
namespace LorleRix.DomainEntity.Opportunity
{
    public interface ISalesList : IReferableObject
    {
        string Name { get; }
    }
}

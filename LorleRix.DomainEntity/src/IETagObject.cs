/*
 * Gives an object an ETag string that can be read and written.
 */
namespace LorleRix.DomainEntity
{
    public interface IETagObject
    {
        string ETag { get; set; }
    }
}

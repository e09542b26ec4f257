/*
 * A permission object that may be tied to an address record, reachable by GGUID or as a data
 * object.
 */
namespace LorleRix.DomainEntity
{
    public interface IUserObject : IPermissionObject
    {
        GUID GGUIDOfAddressRecord { get; set; }

        bool HasAddress { get; }

        IDataObject GetAddressDataObject();
    }
}

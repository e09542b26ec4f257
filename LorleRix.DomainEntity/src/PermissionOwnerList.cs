using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A permission owner list of any owner type, as caches hold them side by side.
    /// </summary>
    public interface IPermissionOwnerList
    {
    }

    /// <summary>
    /// The users, groups or resources of the server, with the ETag of their list.
    /// </summary>
    public class PermissionOwnerList<T> : List<T>, IETagObject, IPermissionOwnerList where T : IPermissionObject
    {
        public string ETag { get; set; }

        public PermissionOwnerList()
        {
        }

        public PermissionOwnerList(IEnumerable<T> permissionOwners)
            : base(permissionOwners)
        {
        }
    }
}

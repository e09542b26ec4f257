/*
 * Wraps a typed permission object as a permission owner. The base class is built from the same
 * object, lookup function and all-of-type flag, and the object stays reachable with its own static
 * type.
 */
using VelreRa.Logging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    internal class CorePermissionOwner<TPermissionObject> : CorePermissionOwner
        where TPermissionObject : IPermissionObject
    {
        public TPermissionObject PermissionObject { get; }


        public CorePermissionOwner(TPermissionObject permissionObject, 
            System.Func<GUID, ICorePermissionOwner> getPermissionOwnerFunc,
            bool allOfTypeOwner = false)
            : base(permissionObject, getPermissionOwnerFunc, allOfTypeOwner)
        {
            PermissionObject = permissionObject;            
        }
    }
}

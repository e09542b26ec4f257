/*
 * Provides permission owners, all of them or those accessible for an object type, filtered by
 * owner types passed as params, and has an asynchronous InitializeAsync step.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public interface ICorePermissionOwnerRepository
    {
        Task InitializeAsync();

        ICorePermissionOwnerCollection GetAll(params CorePermissionOwnerType[] permissionOwnerTypes);
        ICorePermissionOwnerCollection GetAccessible(ObjectType objectType, params CorePermissionOwnerType[] permissionOwnerTypes);

        /// <summary>
        /// Internal to this assembly; returns a single owner standing for a whole owner type.
        /// </summary>
        internal ICorePermissionOwner GetAllOfTypeOwner(CorePermissionOwnerType permissionOwnerType);
    }
}

/*
 * Caches one lazily started permission-owner list per permission object type, so every caller
 * asking for the same type shares a single backend load. The loaded list is sorted by display
 * name, ignoring case. If the load is cancelled, the type's entry is removed and an empty list is
 * returned, so a later request starts a new load.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Metadata.PermissionOwner
{
    public class PermissionOwnerCache : SessionAwareKeyValueCache<Type, AsyncLazy<IPermissionOwnerList>>
    {
        private readonly object _cacheAccessLock = new object();

        public PermissionOwnerCache(ISessionAwareCacheManager sessionAwareCacheManager) : base(sessionAwareCacheManager)
        {
        }

        public AsyncLazy<IPermissionOwnerList> GetPermissionOwnerList<T>(Func<Task<PermissionOwnerList<T>>> backendAction) where T : IPermissionObject
        {
            var type = typeof(T);
            // The lookup and the insert happen under one lock, so two concurrent callers can't
            // both miss and each create their own AsyncLazy for the same type.
            lock (_cacheAccessLock)
            {
                AsyncLazy<IPermissionOwnerList> result;
                if (TryGetValue(type, out result))
                    return result;

                result = new AsyncLazy<IPermissionOwnerList>(() => LoadPermissionOwnerList(backendAction));
                this[type] = result;
                return result;
            }
        }

        private async Task<IPermissionOwnerList> LoadPermissionOwnerList<T>(Func<Task<PermissionOwnerList<T>>> permissionOwnerListLoadFunction) where T : IPermissionObject
        {
            try
            {
                var permissionOwners = await permissionOwnerListLoadFunction();
                permissionOwners.Sort(ComparePermissionOwners<T>);
                return permissionOwners;
            }
            catch (RequestCanceledException)
            {
                // Evicting the entry keeps the cancelled result from being served for this type
                // later. Callers already awaiting this AsyncLazy still receive the empty list.
                var type = typeof(T);
                Remove(type);
                return new PermissionOwnerList<T>();
            }
        }

        private int ComparePermissionOwners<T>(T left, T right) where T : IPermissionObject
        {
            return string.Compare(left.DisplayName, right.DisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}

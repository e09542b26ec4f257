/*
 * Hands out script wrappers for core permission owners, keeping one wrapper per core owner in a
 * session-aware key-value cache built from the injected cache manager.
 */
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    internal class ScriptPermissionOwnerFactory : IScriptPermissionOwnerFactory
    {
        private readonly SessionAwareKeyValueCache<ICorePermissionOwner, ScriptPermissionOwner> _permissionsOwners;

        public ScriptPermissionOwnerFactory(ISessionAwareCacheManager cacheManager)
        {
            _permissionsOwners = new SessionAwareKeyValueCache<ICorePermissionOwner, ScriptPermissionOwner>(cacheManager);
        }

        public ScriptPermissionOwner CreateOwner(ICorePermissionOwner corePermissionOwner)
        {
            // On a miss the wrapper is built and stored under the same key, so later calls with
            // that owner get this instance while the cache still holds it. Reuse depends on how
            // the cache compares ICorePermissionOwner keys.
            if (!_permissionsOwners.TryGetValue(corePermissionOwner, out ScriptPermissionOwner scriptPermissionOwner))
            {
                scriptPermissionOwner = new ScriptPermissionOwner(corePermissionOwner);
                _permissionsOwners[corePermissionOwner] = scriptPermissionOwner;
            }

            return scriptPermissionOwner;
        }
    }
}

/*
 * Forwards last-login, group and metadata requests to _onlineBackend, each preceded by a
 * CheckOnlineStatus call; results come back exactly as the online backend produces them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        public async Task<LoginInformationObject> GetLastLoginInformation()
        {
            // Called first, so _onlineBackend is reached only after CheckOnlineStatus returns.
            CheckOnlineStatus();
            return await _onlineBackend.GetLastLoginInformation();
        }

        public async Task<PermissionOwnerList<GroupObject>> GetGroups()
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetGroups();
        }

        /// <summary>
        /// Virtual, unlike its neighbours; the etag and optional token pass through unchanged, null
        /// included.
        /// </summary>
        public virtual async Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames,
            string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetMetadata(objectTypeNames, cachedEtag, cancellationToken);
        }
    }
}

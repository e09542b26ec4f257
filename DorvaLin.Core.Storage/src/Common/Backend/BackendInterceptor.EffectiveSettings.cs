using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Intercepts backend calls that should be run offline.
    /// Invokes the appropriate backend for the task, depending on current online/offline switch (variable ApplicationSettings.IsOffline)
    /// </summary>
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {

        public virtual async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
        }
    }
}

/*
 * Forwards smart tag icon and company info requests to the online backend, passing the icon ID,
 * cached ETag, lookup number and cancellation token through unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend
    {

        /// <inheritdoc />
        public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag,
            CancellationToken? cancellationToken)
        {
            // Runs the shared online status check before the icon request is forwarded.
            CheckOnlineStatus();
            return await _onlineBackend.GetSmartTagIcon(iconId, cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken)
        {
            // Same check-then-forward order as the icon request.
            CheckOnlineStatus();
            return await _onlineBackend.GetUvzCompanyInfo(ebidNumber, cancellationToken);
        }
    }
}

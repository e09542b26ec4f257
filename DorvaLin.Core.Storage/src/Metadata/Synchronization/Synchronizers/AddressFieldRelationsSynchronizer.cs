/*
 * Supplies the address field relation parts of MetadataSynchronizerBase: an online load that
 * passes the cached ETag to the backend, and the metadata storage that holds the result.
 */
namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers {
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using DorvaLin.Core.Base;
    using DorvaLin.Core.Base.Session;
    using DorvaLin.Core.Storage.Common;
    using DorvaLin.Core.Storage.Common.Backend;
    using LorleRix.Backend;
    using LorleRix.DomainEntity;

    internal sealed class AddressFieldRelationsSynchronizer : MetadataSynchronizerBase<AddressFieldRelationList> {
        public AddressFieldRelationsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend) {
        }

        protected override async Task<AddressFieldRelationList> LoadOnlineAsync(String cachedEtag, CancellationToken? cancellationToken) {
            var relations = await this.OnlineBackend.GetAddressFieldRelations(cachedEtag, cancellationToken);
            // Logs 0 when the result or its Objects list is null. The result is returned as it is,
            // null included.
            Logger.Info("synced {0} address field relations", relations?.Objects?.Count ?? 0);
            return relations;
        }

        protected override IMetadataStorage<AddressFieldRelationList> GetMetadataStorage() {
            return MetadataStorages.GetAddressFieldRelations();
        }
    }
}

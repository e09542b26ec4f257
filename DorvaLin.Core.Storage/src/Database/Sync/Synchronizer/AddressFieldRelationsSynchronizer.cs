/*
 * Synchronizes the address field relation list by overriding the storage and backend hooks of
 * MetadataSynchronizerBase. Each hook forwards to one call: reading the stored list, fetching from
 * the backend with a cached ETag, storing an updated list and removing the stored one. The online
 * fetch also logs how many relations arrived.
 */
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class AddressFieldRelationsSynchronizer : MetadataSynchronizerBase<AddressFieldRelationList>
    {
        public AddressFieldRelationsSynchronizer(IOnlineBackend onlineBackend,
            IMetadataDatabaseHandler metadataDatabaseHandler)
            : base(onlineBackend, metadataDatabaseHandler)
        {
        }

        protected override async Task<AddressFieldRelationList> LoadStoredObject()
        {
            return await this.MetadataDatabaseHandler.GetAddressFieldRelations();
        }

        /// <summary>
        /// The cached ETag is passed through to the backend unchanged, so the backend can decide
        /// whether the stored copy is still current.
        /// </summary>
        protected override async Task<AddressFieldRelationList> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            var addressFieldRelations = await this.OnlineBackend.GetAddressFieldRelations(cachedEtag,
                cancellationToken);

            // Logs 0 when either the response or its Objects list is null, so a missing result
            // does not throw here and is still returned as is.
            Logger.Info("synced {0} address field relations", addressFieldRelations?.Objects?.Count ?? 0);
            return addressFieldRelations;
        }

        protected override async Task StoreOffline(AddressFieldRelationList updatedObject)
        {
            await this.MetadataDatabaseHandler.StoreAddressFieldRelations(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await this.MetadataDatabaseHandler.RemoveAddressFieldRelations();
        }
    }
}

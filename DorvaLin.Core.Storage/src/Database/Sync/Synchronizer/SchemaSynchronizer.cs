/*
 * Synchronizes the schema of one object type. The cache lookup and removal are keyed by the object
 * type name given at construction, and storing passes only the schema. The base class runs the
 * steps in order.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class SchemaSynchronizer : MetadataSynchronizerBase<Schema>
    {
        private readonly ObjectTypeName _objectTypeName;

        public SchemaSynchronizer(ObjectTypeName objectTypeName, IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            _objectTypeName = objectTypeName;
        }

        protected override async Task<Schema> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetSchema(_objectTypeName);
        }

        protected override async Task<Schema> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // The cached etag is not sent, so every run fetches and stores the schema again, even
            // though the base class still reads the stored schema first.
            var schema = await OnlineBackend.GetSchema(_objectTypeName, cancellationToken);
            Logger.Info("successfully synced schema for {0}", _objectTypeName);
            return schema;
        }

        protected override async Task StoreOffline(Schema updatedObject)
        {
            await MetadataDatabaseHandler.StoreSchema(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveSchema(_objectTypeName);
        }
    }
}

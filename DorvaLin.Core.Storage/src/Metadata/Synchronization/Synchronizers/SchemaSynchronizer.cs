/*
 * Downloads the schema of one object type and caches it in that type's schema storage.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class SchemaSynchronizer : MetadataSynchronizerBase<Schema>
    {
        /// <summary>
        /// This name selects both the schema request and the per-type storage.
        /// </summary>
        private readonly ObjectTypeName _objectTypeName;

        public SchemaSynchronizer(ObjectTypeName objectTypeName, IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
            _objectTypeName = objectTypeName;
        }

        protected override async Task<Schema> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // The cached etag is not passed here, so the request depends only on the object type
            // name.
            var onlineSchema = await OnlineBackend.GetSchema(_objectTypeName, cancellationToken);
            Logger.Info("successfully synced schema for {0}", _objectTypeName);
            return onlineSchema;
        }

        protected override IMetadataStorage<Schema> GetMetadataStorage()
        {
            return MetadataStorages.GetSchema(_objectTypeName);
        }
    }
}

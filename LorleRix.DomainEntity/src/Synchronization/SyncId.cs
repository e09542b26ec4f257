using System.Collections.Generic;

namespace LorleRix.DomainEntity.Synchronization
{
    /// <summary>
    /// The sync client's identity as the sync calls send it: device, app version, the requested
    /// sync features and, with the dossier feature, the dossier window and types.
    /// </summary>
    public class SyncId : ISyncId
    {
        public string Id { get; set; }

        public string DeviceId { get; set; }

        public string AppVersionId { get; set; }

        public string DossierLastUpdate { get; set; }

        public ISet<SyncFeature> Features { get; set; }

        public IReadOnlyCollection<ObjectTypeName> DossierObjectTypes { get; set; }
    }
}

/*
 * Mutable sync settings for one object type: its type permissions, flags for sync-record service
 * use, participant handling and active sync, plus an ETag.
 */
using JetBrains.Annotations;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    public class SyncInfo : IETagObject
    {
        public ObjectTypeName DataObjectType { get; set; }
        public DataObjectTypePermission DataObjectTypePermissions { get; set; }
        public bool IsUseOfSyncRecordServiceRequired { get; set; }
        public bool CanHandleParticipants { get; set; }
        public bool IsSyncActive { get; set; }
        public string ETag { get; set; }
    }
}

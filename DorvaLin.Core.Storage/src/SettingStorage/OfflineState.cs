/*
 * Immutable pair of the offline owner and whether local changes are pending; IsInactive is true
 * only when the owner is None.
 */
namespace DorvaLin.Core.Storage.SettingStorage
{
    public struct OfflineState
    {
        public OfflineState(OfflineOwner owner, bool hasPendingChanges)
        {
            Owner = owner;
            HasPendingChanges = hasPendingChanges;
        }

        public OfflineOwner Owner { get; }
        public bool HasPendingChanges { get; }
        public bool IsInactive => Owner == OfflineOwner.None;
    }
}

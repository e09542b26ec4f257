/*
 * Sync operation whose payload is one SyncLink.
 */
namespace LorleRix.DomainEntity.Synchronization.Operation
{
    public sealed class LinkSyncOperation : SyncOperationBase
    {
        public SyncLink Link { get; set; }
    }
}

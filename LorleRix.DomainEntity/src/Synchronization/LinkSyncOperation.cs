/*
 * Sync operation carrying a single SyncLink.
 */
namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class LinkSyncOperation : Operation.SyncOperationBase
    {
        public SyncLink Link { get; set; }
    }
}

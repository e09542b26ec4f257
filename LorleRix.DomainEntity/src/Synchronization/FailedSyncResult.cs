/*
 * A sync result whose Type reports Failed, plus a settable message.
 */
using System;

namespace LorleRix.DomainEntity.Synchronization
{
    public class FailedSyncResult : SyncResult
    {
        public string Message { get; set; }

        public override SyncResultType Type { get; } = SyncResultType.Failed;
    }
}

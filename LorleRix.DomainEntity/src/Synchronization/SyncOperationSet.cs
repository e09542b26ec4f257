/*
 * One page of sync operations, with the total page count and a summary.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class SyncOperationSet
    {
        public int TotalPages { get; set; }

        public IEnumerable<SyncOperationBase> Operations { get; set; }

        public SyncOperationSummary Summary { get; set; }
    }
}

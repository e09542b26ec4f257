/*
 * Sync summary: a global limit plus a count and completeness flag for each named source.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class SyncOperationSummary
    {
        public int GlobalLimit { get; set; }

        public IDictionary<string, SyncOperationSummarySource> Sources { get; set; }
    }

    public sealed class SyncOperationSummarySource
    {
        public int Count { get; set; }

        public bool Complete { get; set; }
    }
}

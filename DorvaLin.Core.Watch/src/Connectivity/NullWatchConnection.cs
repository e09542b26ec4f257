/*
 * Implements the watch connection as a no-op: it reports no watch, empty synced id lists and a
 * null timestamp, and completes activation and sending at once without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Connectivity
{
    public class NullWatchConnection : IWatchConnection
    {
        /// <summary>
        /// The accessors are empty, so subscribed handlers are discarded and the event is never
        /// raised.
        /// </summary>
        public event EventHandler SyncRequested
        {
            add { }
            remove { }
        }

        public Task Activate()
        {
            return Task.CompletedTask;
        }

        public Task<bool> IsWatchAvailableAsync()
        {
            return Task.FromResult(false);
        }

        public Task<IEnumerable<string>> GetSyncedWatchPageIdsAsync()
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public Task<IEnumerable<string>> GetSyncedWatchImageIdsAsync()
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public Task<DateTime?> GetSyncedTimestampAsync()
        {
            // Null is the nullable result's no-value case, not a default DateTime.
            return Task.FromResult<DateTime?>(null);
        }

        /// <summary>
        /// The content is ignored, including null.
        /// </summary>
        public Task SendWatchContentAsync(WatchContent content)
        {
            return Task.CompletedTask;
        }
    }
}

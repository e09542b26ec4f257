/*
 * Declares the asynchronous watch contract: activate, check availability, read the synced page
 * ids, image ids and timestamp, send content, and signal sync requests through an event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Connectivity
{
    public interface IWatchConnection
    {
        Task Activate();

        Task<bool> IsWatchAvailableAsync();

        Task<IEnumerable<string>> GetSyncedWatchPageIdsAsync();

        Task<IEnumerable<string>> GetSyncedWatchImageIdsAsync();

        Task<DateTime?> GetSyncedTimestampAsync();

        Task SendWatchContentAsync(WatchContent content);

        event EventHandler SyncRequested;
    }
}

/*
 * A backend exception whose message states how many times the sync operations request timed out.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed class SyncTimedOutException : BackendException
    {
        public SyncTimedOutException(int times)
            : base($"The sync operations request timed out for {times} times.")
        {
        }
    }
}

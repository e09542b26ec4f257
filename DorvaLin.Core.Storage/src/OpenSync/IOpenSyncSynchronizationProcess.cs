using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// The OpenSync way of synchronizing the offline data objects.
    /// </summary>
    public interface IOpenSyncSynchronizationProcess : IDataObjectSynchronizationProcess
    {
    }
}

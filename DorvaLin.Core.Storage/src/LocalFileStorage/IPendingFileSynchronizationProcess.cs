using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    /// <summary>
    /// Uploads the files changed offline and stores the pending file state.
    /// </summary>
    public interface IPendingFileSynchronizationProcess : ISynchronizationProcess
    {
    }
}

namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Synchronizes the offline data objects with the server.
    /// </summary>
    public interface IDataObjectSynchronizationProcess : ISynchronizationProcess
    {
    }
}

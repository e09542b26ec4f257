namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Synchronizes the metadata (descriptions, settings, users, resources) with the server.
    /// </summary>
    public interface IMetadataSynchronizationProcess : ISynchronizationProcess
    {
    }
}

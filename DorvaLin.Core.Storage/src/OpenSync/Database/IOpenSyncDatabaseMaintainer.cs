using DorvaLin.Core.Storage.Common.Migration;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// Creates and migrates the OpenSync database.
    /// </summary>
    public interface IOpenSyncDatabaseMaintainer : IDatabaseMaintainer
    {
    }
}

using DorvaLin.Core.Storage.Common.Migration;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    /// <summary>
    /// Creates and migrates the metadata database.
    /// </summary>
    public interface IMetadataDatabaseMaintainer : IDatabaseMaintainer
    {
    }
}

/*
 * Metadata database handler that also acts as the metadata storage repository and adds string
 * values keyed by file path and key.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.DatabaseHandler;

namespace DorvaLin.Core.Storage.Metadata
{
    public interface IMetadataDatabaseHandler : IDatabaseHandler, IMetadataStorageRepository
    {
        Task StoreFileInformation(string path, string key, string value);

        Task<string> GetFileInformation(string path, string key);

        Task RemoveFileInformation(string path, string key);
    }
}

/*
 * Loads, stores and removes one kind of ETag-tagged metadata, and can also read just its stored
 * ETag.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Storage
{
    public interface IMetadataStorage<TMetadata> where TMetadata : class, IETagObject
    {
        Task<string> LoadEtagAsync();

        Task<TMetadata> LoadAsync();

        Task StoreAsync(TMetadata metadata);

        Task RemoveAsync();
    }
}

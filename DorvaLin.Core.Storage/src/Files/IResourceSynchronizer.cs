/*
 * Declares asynchronously synchronizing resources from a SynchronizedCraftyDefinitions value.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata;

namespace DorvaLin.Core.Storage.Files
{
    public interface IResourceSynchronizer
    {
        Task SynchronizeAsync(SynchronizedCraftyDefinitions craftyDefinitions);
    }
}

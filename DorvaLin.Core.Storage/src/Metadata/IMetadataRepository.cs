/*
 * Gives asynchronous, cancellable read access to the Crafty definitions model; the token defaults
 * to none.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.Storage.Metadata
{
    public interface IMetadataRepository
    {
        Task<CraftyDefinitions> GetCraftyDefinitionsAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}

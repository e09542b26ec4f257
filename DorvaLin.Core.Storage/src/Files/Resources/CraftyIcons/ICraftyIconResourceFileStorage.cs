using DorvaLin.Core.DSL.Model.Resources;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Files.Resources.CraftyIcons
{
    /// <summary>
    /// Storage for individual <see cref="CrossCraftyIcon"/>s which will be accessible as <see cref="CraftyIconResourceFile"/>. 
    /// </summary>
    /// <remarks>
    /// Receives passively icons that were parsed from view/widget definitions to register them for the synchronisation step.
    /// </remarks>
    public interface ICraftyIconResourceFileStorage
    {
        /// <remarks>
        /// Parses a CrossCraftyIcon which has the properties ResourceType, ObjectTypeName and IconType to return the matching resource file.
        /// </remarks>
        ICraftyIconResourceFile Get(CrossCraftyIcon icon);

        /// <summary>
        /// Internal entry point that makes every listed icon available locally before use. It needs
        /// the backend for downloads.
        /// </summary>
        internal Task EnsureAllAvailableAsync(IBackend backend, IEnumerable<CrossCraftyIcon> icons, CancellationToken cancellationToken = default);
    }
}

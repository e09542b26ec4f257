/*
 * Public editing handler contract: it reports whether the object is the root or a nested
 * uncommitted child, exposes its editing node and new descendants, nests another object under a
 * link definition, and can swap in an existing object from a repository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
    public interface ICoreEditingHandler : ICoreDataHandler {
        bool IsRoot { get; }
        bool IsNestedAndUncommitted { get; }

        ICoreEditingNode Node { get; }
        IEnumerable<ICoreEditingChildNode> NewDescendants { get; }

        Task NestAsync( ICoreDataObject coreDataObjectToNest, ICoreLinkDefinition linkDefinitionToCoreDataObjectToNest );

        internal void BecomeNested( ICoreEditingOwner owner, ICoreLink childToOwnerLink, ICoreEditingNode existingNode );

        Task ReplaceWithExistingAsync( IDataObjectRepository dataObjectRepository, ICoreDataObject existingCoreDataObject );
    }
}

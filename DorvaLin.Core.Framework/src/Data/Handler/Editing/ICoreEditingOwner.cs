using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Editing {
    /// <summary>
    /// Responsible for coordinating which editing nodes
    /// (for example, records being edited) are related to each other
    /// through their links (i.e., when for example adding or removing details).
    /// </summary>
    /// <remarks>
    /// This is the classic Composite pattern.
    /// </remarks>
    internal interface ICoreEditingOwner {
        /// <summary>
        /// The top of the tree this owner belongs to.
        /// </summary>
        ICoreEditingNode RootNode { get; }
        ICoreDataObject CoreDataObject { get; }

        /// <summary>
        /// True when object type and guid identify this owner's record.
        /// </summary>
        bool Matches( ObjectType objectType, GUID guid );

        /// <summary>
        /// Returns whether specific ancestor (i.e., nested predecessor, not a <see cref="ICoreDynamicFieldTarget">dynamic predecessor</see> is in the chain)
        /// is part of this owner's ancestry.
        /// </summary>
        bool HasPredecessor( ObjectType objectType, GUID guid );

        // The additional changed links is for the link families, which update the link to a certain parent of the same link family that becomes invalid. (see TaskBaseTaskLink)
        Task AttachChildAsync( ICoreEditingChildNode childNode, ICoreLink childToOwnerLink, ICoreLinkChanges additionalChangedLinksToOwner );
        /// <summary>
        /// childDeleted tells the owner whether the child record itself was deleted or only
        /// unlinked.
        /// </summary>
        void DetachChild( ObjectType objectType, GUID guid, bool childDeleted );
    }
}

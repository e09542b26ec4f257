using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.LinkedData;
using DorvaLin.Core.Framework.Data.Summaries;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Link {
    /// <summary>
    /// Adds, removes and resolves links from the handled record to other records.
    /// </summary>
    public interface ICoreLinkHandler : ICoreDataHandler {
        /// <summary>
        /// The definition used when no attributed link is asked for.
        /// </summary>
        ICoreAttributedLinkDefinition GeneralLinkDefinition { get; }
        IEnumerable<ICoreAttributedLinkDefinition> GetAllAttributedLinkDefinitions( ObjectType targetObjectType );
        /** Returns an empty collection if non of the query descriptions are the result of resolving an attributed link definition. */
        IEnumerable<ICoreAttributedLinkDefinition> ResolveAttributedLinkDefinitions(
            ObjectType targetObjectType,
            IEnumerable<LinkQueryDescription> linkQueryDescriptions );
        /// <summary>
        /// Returns false when the attribute and roles match no definition for the target type;
        /// resolveMethod matters only when both sides share an object type.
        /// </summary>
        bool TryResolveAttributedLinkDefinition(
            ObjectType targetObjectType,
            string linkAttribute,
            string sourceRole, string targetRole,
            out ICoreAttributedLinkDefinition linkDefinition,
            CoreLinkDefinitionResolveMethod resolveMethod = CoreLinkDefinitionResolveMethod.Default );

        /// <summary>
        /// Gives the same link seen from the other side; false when it cannot be reversed.
        /// </summary>
        bool TryReverseLinkDefinition( ICoreLinkDefinition linkDefinition, out ICoreLinkDefinition reversedLinkDefinition );

        ILinkedCoreDataObject ConvertToLinkedData( ICoreDataObject linkTargetCoreDataObject, ICoreLinkDefinition linkDefinition );
        ILinkedCoreDataObject ConvertToLinkedData( ICoreDataObject linkTargetCoreDataObject, ICoreLink link );

        /// <summary>
        /// Converts a link query result into linked data for the current state.
        /// </summary>
        Task<IReadOnlyList<ILinkedCoreDataObject>> GetCurrentLinkedDataAsync( ICoreMassData linkQueryResultMassData );

        /// <summary>
        /// Adds the link by target type and guid, without a loaded target object.
        /// </summary>
        Task<CoreLinkChangeResult> AddLinkAsync( ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition );

        /// <exception cref="CoreLinkChangeRefusedException">Thrown when adding the link is not possible.</exception>
        /// <exception cref="CoreClientOperationFailedException">Thrown when the link change operation failed for other reasons.</exception>
        Task<CoreLinkChangeResult> AddLinkAsync( ICoreDataObject targetCoreDataObject, ICoreLinkDefinition linkDefinition );

        /// <summary>
        /// Ask this before RemoveLink; the hooks can refuse a removal.
        /// </summary>
        bool CanRemoveLink( ICoreLink link );
        /// <summary>
        /// Returns whether a link matching type, guid and definition was removed.
        /// </summary>
        bool RemoveLink( ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition );
        /// <remarks>
        /// This should be the only way to remove links to other <see cref="ICoreDataObject"/>s.
        /// </remarks>
        /// <exception cref="CoreLinkChangeRefusedException">
        /// Throws if the link change was refused internally.
        /// </exception>
        /// <exception cref="CoreClientOperationFailedException">
        /// Throws if the removal failed for other reasons (e.g. internal links are read-only).
        /// </exception>
        bool RemoveLink( ICoreLink link );

        /// <summary>
        /// Removes the given link and adds one to the new target as a single change.
        /// </summary>
        Task<CoreLinkChangeResult> ReplaceLinkAsync( ICoreDataObject newTargetCoreDataObject, ICoreLink linkToRemove );

        /// <summary>
        /// Discards link changes that have not been committed.
        /// </summary>
        void RevertChangedLinks();

        /// <summary>
        /// Raised for link additions and removals on this record.
        /// </summary>
        event CoreLinkChangedEventHandler LinkChanged;
    }
}

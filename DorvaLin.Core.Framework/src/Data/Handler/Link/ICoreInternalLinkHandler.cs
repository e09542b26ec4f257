/*
 * Internal extension of the public link handler: it adds a field handler for link fields, hook
 * registration, link construction from a target type and GUID or from a data object, async
 * loading, pending link changes and summary lookup.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Summaries;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Link {
    internal interface ICoreInternalLinkHandler : ICoreLinkHandler {
        IFieldHandler CreateLinkFieldHandler( IFieldDefinition fieldDefinition );

        /// <summary>
        /// Hooks implement ICoreLinkHandlerHook, whose methods answer whether links may be added,
        /// removed or committed and receive added, removed and committing callbacks.
        /// </summary>
        void RegisterHook( ICoreLinkHandlerHook linkHandlerHook );
        void UnregisterHook( ICoreLinkHandlerHook linkHandlerHook );

        ICoreLink CreateLink( ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition );
        ICoreLink CreateLink( ICoreDataObject targetCoreDataObject, ICoreLinkDefinition linkDefinition );

        Task<ICoreLink> LoadLinkAsync( ObjectType targetObjectType, ICoreLinkDefinition linkDefinition );

        Task<CoreLinkChangeResult> AddLinkAsync( ICoreLink link );

        ICoreLinkChanges UncommittedLinks { get; }

        bool TryGetGuidFieldLink( ObjectType targetObjectType, ICoreLinkDefinition linkDefinition, out ICoreLink link );

        Task<SummaryValues> GetSummaryAsync( ICoreLink link, IFieldDefinition fieldDefinition );
    }
}

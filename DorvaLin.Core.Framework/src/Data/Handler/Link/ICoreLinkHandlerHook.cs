/*
 * Internal hook contract registered on the internal link handler: three query methods decide
 * whether a link may be added, removed or committed for an object, and three callbacks report
 * added, removed and committing links.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Handler.Link {
    internal interface ICoreLinkHandlerHook {
        CoreLinkHandlerHookQueryResult CanAddLink( ICoreDataObject coreDataObject, ICoreLink link );
        bool CanRemoveLink( ICoreDataObject coreDataObject, ICoreLink link );
        bool CanCommitLink( ICoreDataObject coreDataObject, ICoreLink link, CoreLinkChange linkChange );

        Task LinkAddedAsync( ICoreDataObject coreDataObject, ICoreLink link );
        void LinkRemoved( ICoreDataObject coreDataObject, ICoreLink link );
        Task LinksCommittingAsync( ICoreDataObject coreDataObject, ICoreLinkChanges linksToCommit );
    }
}

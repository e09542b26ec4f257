using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    /// <summary>
    /// Exposes one link definition of a record and forwards only the handler's change notices that
    /// belong to it.
    /// </summary>
    internal class LinkValue : ILinkValue
    {
        private readonly ICoreInternalLinkHandler _linkHandler;
        private readonly IFieldDefinition _fieldDefinition;

        public ICoreLinkDefinition LinkDefinition { get; }

        public ObjectType TargetObjectType => _fieldDefinition.TargetObjectType;
        
        public LinkValue(ICoreInternalLinkHandler linkHandler, IFieldDefinition fieldDefinition, ICoreLinkDefinition linkDefinition)
        {
            _fieldDefinition = fieldDefinition;
            _linkHandler = linkHandler;
            LinkDefinition = linkDefinition;

            // The handler keeps a reference to this instance through this subscription, and no
            // code here unsubscribes it.
            _linkHandler.LinkChanged += LinkHandlerOnLinkChanged;
        }

        /// <summary>
        /// Gets the link for the current instance's link definition
        /// </summary>
        /// <returns>The link</returns>
        public async Task<ICoreLink> GetLinkAsync()
        {
            ICoreLink link;
            // Pending changes win over stored state, so an added or removed link is seen before it
            // is committed.
            if (TryGetLinkFromUncommittedLinks(out link))
                return link;

            if (_linkHandler.TryGetGuidFieldLink(TargetObjectType, LinkDefinition, out link))
                return link;

            // Loading is the last resort, reached only when neither pending changes nor a guid
            // field yield the link.
            return await _linkHandler.LoadLinkAsync(TargetObjectType, LinkDefinition);
        }

        /// <summary>
        /// Tries to get the added or removed link for the current instance's link definition 
        /// </summary>
        /// <param name="link">The added or removed link, otherwise null</param>
        /// <returns>True if found, otherwise false</returns>
        private bool TryGetLinkFromUncommittedLinks(out ICoreLink link)
        {
            link = null;
            var linkChanges = _linkHandler.UncommittedLinks;
            if (!linkChanges.Any)
                return false;

            // The first pending added link with this definition is returned, even when several
            // were added.
            link = linkChanges.Added.FirstOrDefault(addedLink => addedLink.Definition == LinkDefinition);
            if (link != null)
                return true;

            // A pending removal reports true with a null link, meaning the value is currently
            // empty and stored links must not be consulted.
            if (linkChanges.Removed.Any(removedLink => removedLink.Definition == LinkDefinition))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the link summary and displayname of the target link
        /// </summary>
        /// <param name="link">The link</param>
        /// <returns>The link summaryValues</returns>
        public async Task<SummaryValues> GetSummaryAsync(ICoreLink link)
        {
            return await _linkHandler.GetSummaryAsync(link, _fieldDefinition);
        }
        
        /// <summary>
        /// Sets the link target for the current instance's link definition
        /// If MultipleTargetsAllowed is true, the target object will be added to the current link, requires
        /// a valid ICoreDataObject as parameter
        /// If MultipleTargetsAllowed is false, the link target object is replaced by the ICoreDataObject, 
        /// requires an valid ICoreDataObject as parameter
        /// </summary>
        /// <param name="targetCoreDataObject">The link target data object</param>
        /// <returns>Status of the link change</returns>
        public async Task<CoreLinkChangeResult> SetLinkTargetAsync(ICoreDataObject targetCoreDataObject)
        {
            // With multiple targets allowed, a null old link makes the replace call add a new link
            // instead of replacing an existing one.
            if (LinkDefinition.MultipleTargetsAllowed)
            {
                return await ReplaceLinkTargetAsync(null, targetCoreDataObject);
            }

            // With a single target, the current link is replaced; a null link from the lookup
            // falls back to adding.
            var link = await GetLinkAsync();
            return await ReplaceLinkTargetAsync(link, targetCoreDataObject);
        }
        
        /// <summary>
        /// Replaces the link target object with the target object given in parameter
        /// requires a valid ICoreDataObject as parameter
        /// </summary>
        /// <param name="oldLink">The link to replace</param>
        /// <param name="targetCoreDataObject">The new link target data object</param>
        /// <returns>Status of the link change</returns>
        public async Task<CoreLinkChangeResult> ReplaceLinkTargetAsync(ICoreLink oldLink, ICoreDataObject targetCoreDataObject)
        {
            if (oldLink != null)
                return await _linkHandler.ReplaceLinkAsync(targetCoreDataObject, oldLink);

            return await _linkHandler.AddLinkAsync(targetCoreDataObject, LinkDefinition);
        }

        public bool CanRemoveLink(ICoreLink link)
        {
            // Rejects null links and links of other definitions before asking the handler, so this
            // value never removes foreign links.
            return link != null && link.Definition == LinkDefinition && _linkHandler.CanRemoveLink(link);
        }

        /// <summary>
        /// Removes the link if it can be removed
        /// </summary>
        /// <param name="link">The link to remove</param>
        public bool RemoveLink(ICoreLink link)
        {
            if (!CanRemoveLink(link))
            {
                return false;
            }

            return _linkHandler.RemoveLink(link);
        }

        /// <summary>
        /// Occurs if a link of the current instance's link definition changed.
        /// </summary>
        public event CoreLinkChangedEventHandler Changed;

        private void LinkHandlerOnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Null links or links of other definitions are ignored.
            if (eventArgs.Link?.Definition == LinkDefinition)
            {
                Changed?.Invoke(coreDataObject, eventArgs);
            }
        }

        /// <summary>
        /// Copying does nothing; links are not carried over to another field.
        /// </summary>
        public void CopyTo(IFieldHandlerField targetField)
        {
        }
    }
}

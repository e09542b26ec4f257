/*
 * Tracks the hierarchical parents of one core data object. It keeps a lazily loaded committed set
 * and, while the object is being edited, a pending set that reads prefer. Setting parents swaps
 * the single parent link taken from the last parent and clears any field-based parent GUID. Link
 * changes made elsewhere arrive through a suppressable listener and are folded into the parents
 * the same way. Each change raises ParentsChanged through the data object's change-event routing,
 * and when the link handler commits, the hook promotes the pending parents to committed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util.Event;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.Backend;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy
{
    internal class CoreHierarchy: ICoreHierarchy, ICoreDataChangeEventOwner<CoreHierarchicalParentsChangedEventArgs>,
        ICoreLinkHandlerHook
    {
        private readonly IBackend _backend;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly ICoreInternalLinkHandler _linkHandler;
        private readonly ICoreHierarchyDefinitionRepository _hierarchyDefinitionRepository;
        private readonly ICoreDataObject _coreDataObject;
        private readonly ICoreInternalHierarchyDefinition _hierarchyDefinition;

        /// <summary>
        /// Subscribes OnLinkChanged to the link handler's LinkChanged event. Link edits made by
        /// this class run through its suppressed execution, so they are not handled again as
        /// external changes.
        /// </summary>
        private readonly SuppressableEventListener<ICoreLinkHandler, ICoreDataObject, CoreLinkChangedEventArgs>
            _linkChangeListener;

        /// <summary>
        /// Committed parents. This is null until LoadOriginalParentsAsync first fills it from the
        /// backend.
        /// </summary>
        private ICoreHierarchicalParents _originalParents;
        /// <summary>
        /// Pending parents, set by SetParentsAsync or by external link changes during editing. Null
        /// means nothing is pending, so GetParentsAsync falls back to the committed set.
        /// </summary>
        private ICoreHierarchicalParents _dirtyParents;
        /// <summary>
        /// Link standing for the current parent. It is null when there are no parents or the last
        /// parent is not link-based.
        /// </summary>
        private ICoreLink _parentLink;

        public CoreHierarchy(IBackend backend, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IServerFeatureSet serverFeatureSet, IBackendLinkHandler backendLinkHandler,
            ICoreInternalLinkHandler linkHandler, ICoreHierarchyDefinitionRepository hierarchyDefinitionRepository,
            ICoreDataObject coreDataObject, ICoreInternalHierarchyDefinition hierarchyDefinition)
        {
            _backend = backend;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _backendLinkHandler = backendLinkHandler;
            _linkHandler = linkHandler;
            _hierarchyDefinitionRepository = hierarchyDefinitionRepository;
            _coreDataObject = coreDataObject;
            _hierarchyDefinition = hierarchyDefinition;

            _linkChangeListener =
                new SuppressableEventListener<ICoreLinkHandler, ICoreDataObject, CoreLinkChangedEventArgs>(
                    _linkHandler, "LinkChanged", OnLinkChanged);

            // The hook, and with it the promotion of pending parents on commit, is only wired up
            // for objects opened for editing.
            if (_coreDataObject.IsEditingObject)
            {
                _linkHandler.RegisterHook(this);
            }
        }

        #region Definition Handling
        public ICoreHierarchyDefinition Definition => _hierarchyDefinition;
        #endregion

        #region Parent Handling
        /// <summary>
        /// Pending parents win over committed ones. The committed set is loaded on first need and
        /// then cached.
        /// </summary>
        public async Task<ICoreHierarchicalParents> GetParentsAsync()
        {
            if (_dirtyParents != null)
            {
                return _dirtyParents;
            }

            if (_originalParents == null)
            {
                await LoadOriginalParentsAsync();
            }

            return _originalParents;
        }

        /// <summary>
        /// Does nothing unless the object is being edited. Loading the committed parents first
        /// fills _parentLink from them, so RemoveParentLink can drop the old link before the new
        /// one is added. Example: committed parents end in link-based P1 and the new set ends in
        /// P2. The link to P1 is removed, the link to P2 is added, and ParentsChanged reports the
        /// committed set as old and the new set as new.
        /// </summary>
        public async Task SetParentsAsync(ICoreHierarchicalParents parents)
        {
            if (_coreDataObject.IsEditingObject)
            {
                if (_originalParents == null)
                {
                    await LoadOriginalParentsAsync();
                }

                RemoveParentLink();
                ClearParentGuidField();
                await SetParentLinkAsync(parents);

                UpdateDirtyParents(parents);
            }
        }

        /// <summary>
        /// Converts to a read-only set and takes the same path, so the editing rule above applies.
        /// </summary>
        public async Task SetParentsAsync(ICoreMutableHierarchicalParents mutableParents)
        {
            await SetParentsAsync(mutableParents.AsReadOnly());
        }

        /// <summary>
        /// Builds the parents for this object's GGUID from the backend, then derives _parentLink
        /// from them, replacing any earlier link reference.
        /// </summary>
        private async Task LoadOriginalParentsAsync()
        {
            CoreHierarchicalParents coreHierarchicalParents = new CoreHierarchicalParents(_backend,
                _objectTypeDefinitionRepository, _serverFeatureSet, _backendLinkHandler,
                _hierarchyDefinitionRepository, _hierarchyDefinition, _coreDataObject.GGUID);

            await coreHierarchicalParents.InitializeAsync();

            _originalParents = coreHierarchicalParents;

            RefreshParentLink(_originalParents);
        }

        /// <summary>
        /// Stores the pending parents and announces them while leaving the committed set untouched.
        /// </summary>
        private void UpdateDirtyParents(ICoreHierarchicalParents newParents)
        {
            _dirtyParents = newParents;
            TriggerParentsChanged();
        }

        /// <summary>
        /// Used outside editing. Unlike UpdateDirtyParents, the event's old value is the previous
        /// committed set captured before overwriting.
        /// </summary>
        private void UpdateOriginalParents(ICoreHierarchicalParents newParents)
        {
            ICoreHierarchicalParents oldParents = _originalParents;
            _originalParents = newParents;

            TriggerParentsChanged(oldParents, _originalParents);
        }

        /// <summary>
        /// Called from the commit hook. Promotes pending parents to committed without raising an
        /// event; if either side is null there is nothing to promote.
        /// </summary>
        private void OnCommittingDirtyLinks()
        {
            if (_originalParents == null || _dirtyParents == null)
            {
                return;
            }

            _originalParents = _dirtyParents;
            _dirtyParents = null;
        }

        private void RemoveParentLink()
        {
            if (_parentLink != null)
            {
                // Removal runs suppressed so this class's own edit does not come back through
                // OnLinkChanged. The reference is then cleared so a later call cannot remove the
                // same link twice.
                _linkChangeListener.ExecuteSuppressed(() => _linkHandler.RemoveLink(_parentLink));

                _parentLink = null;
            }
        }

        /// <summary>
        /// Only hierarchies with a field-based parent definition have such a field. It is written
        /// only when it holds a value, which avoids a needless field change.
        /// </summary>
        private void ClearParentGuidField()
        {
            if (_hierarchyDefinition.FieldBasedParent == null)
            {
                return;
            }

            ICoreField parentIdField = _coreDataObject[_hierarchyDefinition.FieldBasedParent.FieldName];
            if (parentIdField.GetValue<GUID>() != null)
            {
                parentIdField.SetValue<GUID>(null);
            }
        }

        /// <summary>
        /// A link is added only when the new parents end in a link-based parent; otherwise the
        /// object is left without a parent link.
        /// </summary>
        private async Task SetParentLinkAsync(ICoreHierarchicalParents parents)
        {
            RefreshParentLink(parents);

            if (_parentLink != null)
            {
                await _linkChangeListener.ExecuteSuppressedAsync(async () => await _linkHandler.AddLinkAsync(_parentLink));
            }
        }

        /// <summary>
        /// Only the last parent decides the link. A null or empty set, or a last parent that is not
        /// link-based, leaves _parentLink null.
        /// </summary>
        private void RefreshParentLink(ICoreHierarchicalParents parents)
        {
            _parentLink = null;

            if (parents == null || !parents.Any())
            {
                return;
            }

            ICoreHierarchicalParent lastParent = parents.Last();
            if (lastParent.Definition is ICoreHierarchicalLinkBasedParentDefinition)
            {
                _parentLink = CreateParentLink(lastParent);
            }
        }

        /// <summary>
        /// Wraps the created link so the parent's caption and description travel with it.
        /// GenerateParentSummaryFromExternallyChangedLinkAsync reads them back without loading the
        /// target object.
        /// </summary>
        private ICoreLink CreateParentLink(ICoreHierarchicalParent parent)
        {
            if (!(parent.Definition is ICoreHierarchicalLinkBasedParentDefinition linkBasedParentDefinition))
            {
                return null;
            }

            return new CoreLinkWithParentSummary(_linkHandler.CreateLink(
                parent.ObjectType, parent.Guid, linkBasedParentDefinition.DirectLinkDefinition), new
                ParentSummary(
                    parent.Caption, parent.Description));
        }

        /// <summary>
        /// Finds the hierarchy with this hierarchy's Id as defined for the searched type, then the
        /// link definition joining it to the given parent's type. Returns null when either is
        /// absent.
        /// </summary>
        public LinkQueryDescription GetParentLinkQueryDescription(ICoreHierarchicalParentDefinition definitionToSearch,
            ICoreHierarchicalParent parent)
        {
            ICoreInternalHierarchyDefinition parentHierarchyDefinition =
                _hierarchyDefinitionRepository.GetHierarchyDefinition(
                    definitionToSearch.ObjectType, _hierarchyDefinition.Id);

            if (parentHierarchyDefinition == null)
            {
                return null;
            }

            ICoreInternalAttributedLinkDefinition fittingLinkDefinition =
                FindLinkDefinitionForQuery(parentHierarchyDefinition, parent.ObjectType);

            if (fittingLinkDefinition == null)
            {
                return null;
            }

            return CreateLinkQueryDescription(fittingLinkDefinition);
        }

        /// <summary>
        /// The first parent definition of the given type whose direct link definition is attributed
        /// wins. Other parent definitions of that type, and non-link-based ones, are skipped.
        /// </summary>
        private ICoreInternalAttributedLinkDefinition FindLinkDefinitionForQuery(
            ICoreHierarchyDefinition parentHierarchyDefinition, ObjectType parentObjectType)
        {
            foreach (ICoreHierarchicalParentDefinition parentDefinition in
                parentHierarchyDefinition.Parents.Where(parentDefinition =>
                    parentDefinition.ObjectType.Equals(parentObjectType)))
            {
                if (parentDefinition is ICoreHierarchicalLinkBasedParentDefinition linkBasedParentDefinition &&
                    linkBasedParentDefinition.DirectLinkDefinition is ICoreInternalAttributedLinkDefinition
                        attributedLinkDefinition)
                {
                    return attributedLinkDefinition;
                }
            }

            return null;
        }

        private LinkQueryDescription CreateLinkQueryDescription(ICoreInternalAttributedLinkDefinition linkDefinition)
        {
            // Direction values not listed leave the query's direction null.
            LinkDirection? linkDirection = default(LinkDirection?);
            switch (linkDefinition.Direction)
            {
                case CoreLinkDefinitionDirection.Bidirectional:
                    linkDirection = LinkDirection.Bidirectional;
                    break;
                case CoreLinkDefinitionDirection.LeftToRight:
                    linkDirection = LinkDirection.SourceToTarget;
                    break;
                case CoreLinkDefinitionDirection.RightToLeft:
                    linkDirection = LinkDirection.TargetToSource;
                    break;
            }

            return new LinkQueryDescription
            {
                Attribute = linkDefinition.Attribute,
                Direction = linkDirection,
                SourceRole = linkDefinition.TargetRole, // roles are inverted as they represent the outgoing link (from the source, parent core data object)
                TargetRole = linkDefinition.SourceRole // roles are inverted as they represent the outgoing link (from the source, parent core data object)
            };
        }
        #endregion

        #region Event Handling
        public event CoreHierarchicalParentsChangedEventHandler ParentsChanged;

        /// <summary>
        /// Pending-change form: the committed set is reported as old and the pending set as new.
        /// </summary>
        private void TriggerParentsChanged()
        {
            TriggerParentsChanged(_originalParents, _dirtyParents);
        }

        private void TriggerParentsChanged(ICoreHierarchicalParents oldParents, ICoreHierarchicalParents newParents)
        {
            CoreHierarchicalParentsChangedEventArgs eventArgs = new CoreHierarchicalParentsChangedEventArgs(
                _coreDataObject, oldParents, newParents)
            {
                Batched = _coreDataObject.IsBatchedChangeInProgress
            };
            // The data object receives this as the event owner. The explicit RaiseChangeEvent
            // implementation below is what actually invokes ParentsChanged.
            _coreDataObject.RaiseChangeEvent(this, eventArgs);
        }

        void ICoreDataChangeEventOwner<CoreHierarchicalParentsChangedEventArgs>.RaiseChangeEvent(
            CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            ParentsChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// A change matters only if a link-based parent definition has the link's target type and
        /// uses the very same link definition instance, compared by reference. Handling starts
        /// without being awaited, and break ensures one change is handled once.
        /// </summary>
        private void OnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            foreach (ICoreHierarchicalParentDefinition parentDefinition in _hierarchyDefinition.Parents)
            {
                if (parentDefinition is ICoreHierarchicalLinkBasedParentDefinition linkBasedParentDefinition &&
                    parentDefinition.ObjectType.Equals(eventArgs.Link.TargetObjectType) &&
                    ReferenceEquals(
                        eventArgs.Link.Definition,
                        ((ICoreHierarchicalLinkBasedParentDefinition) parentDefinition).DirectLinkDefinition
                    ))
                {
                    HandleExternalLinkChangeAsync(eventArgs.Change, eventArgs.Link).Forget();
                    break;
                }
            }
        }

        /// <summary>
        /// Works on a mutable copy of the pending parents if any, otherwise of the committed ones.
        /// While editing, the result becomes pending; otherwise it replaces the committed set
        /// directly, since no commit hook is registered for that object.
        /// </summary>
        private async Task HandleExternalLinkChangeAsync(CoreLinkChange linkChange, ICoreLink link)
        {
            if (_originalParents == null)
            {
                await LoadOriginalParentsAsync();
            }

            ICoreMutableHierarchicalParents mutableParents = _dirtyParents != null
                ? _dirtyParents.AsMutable()
                : _originalParents.AsMutable();

            // Change kinds other than Added and Removed leave the copy unchanged, but it is still
            // stored and announced below.
            switch (linkChange)
            {
                case CoreLinkChange.Added:
                    await HandleExternallyAddedParentLinkAsync(mutableParents, link);
                    break;
                case CoreLinkChange.Removed:
                    HandleExternallyRemovedParentLink(mutableParents, link);
                    break;
            }

            if (_coreDataObject.IsEditingObject)
            {
                UpdateDirtyParents(mutableParents.AsReadOnly());
            }
            else
            {
                UpdateOriginalParents(mutableParents.AsReadOnly());
            }
        }

        /// <summary>
        /// If the parent cannot be changed to the link's target, the link is not adopted. The
        /// caller still stores and announces the parents. While editing, the previous parent link
        /// is removed so that the new link replaces it rather than sitting beside it.
        /// </summary>
        private async Task HandleExternallyAddedParentLinkAsync(ICoreMutableHierarchicalParents mutableParents,
            ICoreLink link)
        {
            try
            {
                ParentSummary parentSummary = await GenerateParentSummaryFromExternallyChangedLinkAsync(link);
                await mutableParents.ChangeParentAsync(link.TargetObjectType, link.TargetGuid, parentSummary);
            }
            catch (InvalidHierarchyModificationException)
            {
                return;
            }

            if (_coreDataObject.IsEditingObject && _parentLink != null)
            {
                _linkChangeListener.ExecuteSuppressed(() => _linkHandler.RemoveLink(_parentLink));
            }

            _parentLink = link;
        }

        /// <summary>
        /// Ignores removal of any link other than the current parent link. When _parentLink is a
        /// wrapper, its Equals defers to the wrapped link, so a plain link can still match.
        /// </summary>
        private void HandleExternallyRemovedParentLink(ICoreMutableHierarchicalParents mutableParents,
            ICoreLink link)
        {
            if (_parentLink == null || !_parentLink.Equals(link))
            {
                return;
            }

            // Drops the first entry of the set, if there is one.
            if (mutableParents.Any())
            {
                mutableParents.RemoveParent(mutableParents.First());
            }

            _parentLink = null;
        }

        /// <summary>
        /// Links created here already carry their summary. Others need the target object loaded,
        /// and the result is null when no target object comes back.
        /// </summary>
        private async Task<ParentSummary> GenerateParentSummaryFromExternallyChangedLinkAsync(ICoreLink link)
        {
            if (link is CoreLinkWithParentSummary linkWithParentSummary)
            {
                return linkWithParentSummary.ParentSummary;
            }

            ICoreDataObject targetCoreDataObject = await link.GetTargetCoreDataObjectAsync();
            return targetCoreDataObject != null
                ? _backendLinkHandler.GenerateParentSummary(targetCoreDataObject.WrappedDataObject)
                : null;
        }
        #endregion

        #region Core Link Handler Hook

        /// <summary>
        /// Every query allows the operation. The hook is used only for the commit notification
        /// further down.
        /// </summary>
        CoreLinkHandlerHookQueryResult ICoreLinkHandlerHook.CanAddLink(ICoreDataObject coreDataObject,
            ICoreLink link)
        {
            return CoreLinkHandlerHookQueryResult.Allow;
        }

        bool ICoreLinkHandlerHook.CanRemoveLink(ICoreDataObject coreDataObject, ICoreLink link)
        {
            return true;
        }

        bool ICoreLinkHandlerHook.CanCommitLink(ICoreDataObject coreDataObject, ICoreLink link,
            CoreLinkChange linkChange)
        {
            return true;
        }

        Task ICoreLinkHandlerHook.LinkAddedAsync(ICoreDataObject coreDataObject, ICoreLink link)
        {
            return Task.CompletedTask;
        }

        void ICoreLinkHandlerHook.LinkRemoved(ICoreDataObject coreDataObject, ICoreLink link)
        {
        }

        /// <summary>
        /// Runs as the link handler commits, so pending parents become committed together with the
        /// links.
        /// </summary>
        Task ICoreLinkHandlerHook.LinksCommittingAsync(ICoreDataObject coreDataObject, ICoreLinkChanges linksToCommit)
        {
            OnCommittingDirtyLinks();
            return Task.CompletedTask;
        }
        #endregion

        #region Nested Type: CoreLinkWithParentSummary
        /// <summary>
        /// Decorates a link with a parent summary while delegating target, definition, equality and
        /// hashing to the wrapped link. This makes it compare like the wrapped link in equality
        /// checks and hashed collections.
        /// </summary>
        internal sealed class CoreLinkWithParentSummary : ICoreLink, IEquatable<ICoreLink>
        {
            private readonly ICoreLink _wrappedLink;

            public CoreLinkWithParentSummary(ICoreLink wrappedLink, ParentSummary parentSummary)
            {
                ParentSummary = parentSummary;
                _wrappedLink = wrappedLink;
            }

            #region Properties

            public ObjectType TargetObjectType => _wrappedLink.TargetObjectType;

            public GUID TargetGuid => _wrappedLink.TargetGuid;

            public ICoreLinkDefinition Definition => _wrappedLink.Definition;

            #endregion

            #region Wrapped Member Access

            public async Task<ICoreDataObject> GetTargetCoreDataObjectAsync()
            {
                return await _wrappedLink.GetTargetCoreDataObjectAsync();
            }

            #endregion

            public ParentSummary ParentSummary { get; }

            public bool TargetEquals(ICoreDataObject coreDataObject)
            {
                return _wrappedLink.TargetEquals(coreDataObject);
            }

            public bool Equals(ICoreLink other)
            {
                return _wrappedLink.Equals(other);
            }

            /// <summary>
            /// Null and objects that are not links are never equal to the wrapper.
            /// </summary>
            public override bool Equals(object obj)
            {
                ICoreLink other = obj as ICoreLink;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                return _wrappedLink.GetHashCode();
            }
        }

        #endregion
    }
}

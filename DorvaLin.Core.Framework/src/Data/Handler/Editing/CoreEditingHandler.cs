/*
 * Keeps a tree of data objects that are being edited together. A child is nested under an owner,
 * and once the child is saved it attaches itself to the owner as an edge. The same instance is the
 * handler, the tree node (Node returns this), the owner of nested children and a hook on its own
 * link handler. Through the hook it denies links that would point back up the chain or duplicate
 * an edge in the tree. It also keeps the child-to-owner link from being removed or committed, and
 * it gathers link changes just before commit. After a save, the node refreshes children that have
 * field-dependent links and attaches itself to its owner. If commits are required, the root then
 * publishes every uncommitted node, children before parents. The _currentManipulatingNode field is
 * set while this handler changes its own edges, so that hook callbacks ignore those changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Saver;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Editing
{
    /// <summary>
    /// Implements the editing, node, owner and link-hook contracts in one object, so edges, links
    /// and hook decisions all share the fields below.
    /// </summary>
    internal class CoreEditingHandler : CoreDataHandlerBase, ICoreEditingHandler, ICoreEditingNode, ICoreEditingOwner, ICoreLinkHandlerHook
    {
        private static readonly ILogger Logger = LogManager.Get<CoreEditingHandler>();

        /// <summary>
        /// Shared instance whose members do nothing or return empty results, for objects that take
        /// no part in nested editing.
        /// </summary>
        internal static ICoreEditingHandler Null { get; } = new NullCoreEditingHandler();

        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackend _backend;
        private readonly ICoreInternalLinkHandler _linkHandler;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        /// <summary>
        /// Null for a root node; it is set only by BecomeNested, and IsRoot depends on it alone.
        /// </summary>
        private ICoreEditingOwner _owner;
        /// <summary>
        /// Link from this object back to its owner, created by the owner in NestAsync; together
        /// with _owner it makes HasOwner true.
        /// </summary>
        private ICoreLink _childToOwnerLink;
        /// <summary>
        /// Links to the owner other than _childToOwnerLink, gathered at commit time, handed to the
        /// owner when this node attaches after save, then cleared.
        /// </summary>
        private ICoreLinkChanges _additionalLinkChangesToOwner;
        /// <summary>
        /// Per uncommitted child, the links it added to this owner whose definition has a target
        /// reference as field dependency; created lazily and read on detach to remove the owner's
        /// matching reverse links.
        /// </summary>
        private IDictionary<ICoreEditingNode, List<ICoreLink>> _linksFromUncommittedChildrenWithTargetReferenceToOwner;
        /// <summary>
        /// Added links from the last commit whose reversed definition has field dependencies; reset
        /// on every commit and null when there are none.
        /// </summary>
        private List<ICoreLink> _childLinksWithFieldDependencies;
        /// <summary>
        /// Edges to this node's children; BecomeNested replaces the list with a copy of an existing
        /// node's edges.
        /// </summary>
        private List<ICoreEditingEdge> _childEdges = new List<ICoreEditingEdge>();
        /// <summary>
        /// Child being attached or detached by this handler right now; hook callbacks compare
        /// against it to let these changes through, and it is always reset in a finally block.
        /// </summary>
        private ICoreEditingNode _currentManipulatingNode;
        /// <summary>
        /// Null until OnCommitted sets it to false; while it is null, RequiresCommitting follows
        /// the server feature flag.
        /// </summary>
        private bool? _requiresCommitting;
        /// <summary>
        /// Ensures RegisterHook is called at most once per handler.
        /// </summary>
        private bool _linkHandlerHookRegistered;

        public CoreEditingHandler(IServerFeatureSet serverFeatureSet, IBackend backend, ICoreInternalLinkHandler linkHandler, ICoreDataObjectFactory coreDataObjectFactory, ICoreDataObject coreDataObject)
            : base(coreDataObject)
        {
            _serverFeatureSet = serverFeatureSet;
            _backend = backend;
            _linkHandler = linkHandler;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        /// <summary>
        /// Runs the base hook first, then flags the object as uncommitted so the flag is stored
        /// with this save.
        /// </summary>
        protected override async Task OnBeforeSaveAsync()
        {
            await base.OnBeforeSaveAsync();

            // IsPartOfEditingTree needs an owner or at least one child, so an object edited on its
            // own is never flagged.
            if (Node.RequiresCommitting && IsPartOfEditingTree)
            {
                OnBeforeSaveUncommitted();
            }
        }

        /// <summary>
        /// Order matters: children with field-dependent links are updated first, then this node
        /// hands its current edges to the owner, and only then does the root publish the whole
        /// tree.
        /// </summary>
        protected override async Task OnAfterSaveAsync()
        {
            await base.OnAfterSaveAsync();

            // Uses the links gathered in LinksCommittingAsync during this save.
            await UpdateChildrenWithLinkFieldDependenciesAsync();

            if (HasOwner)
            {
                await AttachSavedSelfToOwnerAsync();
            }

            if (Node.RequiresCommitting && IsPartOfEditingTree)
            {
                await OnAfterSaveUncommittedAsync();
            }
        }

        /// <summary>
        /// Passes childDeleted as true, so the owner also drops its uncommitted links to this
        /// object.
        /// </summary>
        protected override async Task OnAfterDeleteAsync()
        {
            await base.OnAfterDeleteAsync();

            if (HasOwner)
            {
                DetachDeletedSelfFromOwner();
            }
        }

        private void OnBeforeSaveUncommitted()
        {
            CoreDataObject[FieldNames.IsSystemUncommitted].SetValue(true);
        }

        /// <summary>
        /// Only the root publishes, so a save deep in the tree does not publish a partial tree.
        /// </summary>
        private async Task OnAfterSaveUncommittedAsync()
        {
            if (!IsRoot)
            {
                return;
            }

            try
            {
                // Post-order puts children before parents: for root R with child A, which has
                // child B, the order is B, A, R.
                var nodes = GetNodesDepthFirstPostOrder(this);

                await PublishUncommittedDataObjectsAsync(nodes);
            }
            catch (Exception ex)
            {
                // Nodes published before the failure keep their committed state; the error is
                // logged and rethrown wrapped as a save failure.
                Logger.Error("Failed publishing uncommitted data objects", ex);

                throw new SaveFailedException("Failed publishing uncommitted data objects", ex);
            }
        }

        private async Task PublishUncommittedDataObjectsAsync(IEnumerable<ICoreEditingNode> nodes)
        {
            foreach (var node in nodes)
            {
                await PublishUncommittedDataObjectAsync(node);
            }
        }

        /// <summary>
        /// Nodes that no longer require committing are skipped, so a node that was already
        /// published is not updated again.
        /// </summary>
        private async Task PublishUncommittedDataObjectAsync(ICoreEditingNode node)
        {
            if (!node.RequiresCommitting)
            {
                return;
            }

            // Loads the stored object with only the Gguid field requested, wraps it for saving,
            // clears the uncommitted flag and writes it back.
            var dataObject = await _backend.GetDataObject(node.ObjectType.Name, node.Guid, false, false, false, new[] { FieldNames.Gguid }, null);
            var updateDataObject = new SavingDataObject(dataObject);
            updateDataObject.SetField(FieldNames.IsSystemUncommitted, false);
            await _backend.UpdateDataObject(updateDataObject, false);

            // Sets _requiresCommitting to false on that node, so later passes skip it.
            node.OnCommitted();
        }

        /// <summary>
        /// Both the owner and the link back to it must be set; either one alone does not count as
        /// being nested.
        /// </summary>
        private bool HasOwner => _owner != null && _childToOwnerLink != null;

        ICoreDataObject ICoreEditingOwner.CoreDataObject => CoreDataObject;

        public bool IsRoot => _owner == null;

        public bool IsNestedAndUncommitted => !IsRoot && Node.RequiresCommitting;

        /// <summary>
        /// Walks up the owner chain recursively; a root returns itself.
        /// </summary>
        public ICoreEditingNode RootNode => _owner?.RootNode ?? this;

        /// <summary>
        /// Does nothing unless the object is an editing object and the link definition can be
        /// reversed. Otherwise it creates the child's link back to this owner and adds or restores
        /// the child's links. It then makes the child's handler nested under this one and registers
        /// this handler's hook.
        /// </summary>
        public async Task NestAsync(ICoreDataObject coreDataObjectToNest, ICoreLinkDefinition linkDefinitionToCoreDataObjectToNest)
        {
            if (coreDataObjectToNest.IsEditingObject &&
                coreDataObjectToNest.Links.TryReverseLinkDefinition(linkDefinitionToCoreDataObjectToNest, out var reversedLinkDefinitionToCoreDataObjectToNest))
            {
                var linkBackToOwner = coreDataObjectToNest.InternalLinks.CreateLink(CoreDataObject, reversedLinkDefinitionToCoreDataObjectToNest);

                // A new object skips the lookup for an existing child edge, so it is always
                // treated as a fresh child.
                var existingNode = coreDataObjectToNest.IsNew
                    ? null
                    : GetChildNode(coreDataObjectToNest.ObjectType, coreDataObjectToNest.GGUID);

                if (existingNode == null)
                {
                    await AddLinksToNewNestedChildAsync(coreDataObjectToNest, linkBackToOwner);
                }
                else
                {
                    await RestoreLinksToExistingNestedChildAsync(coreDataObjectToNest, linkBackToOwner, linkDefinitionToCoreDataObjectToNest);
                }

                // Passing existingNode lets the child adopt that node's edges, so grandchildren
                // from an earlier nesting are kept.
                coreDataObjectToNest.Editing.BecomeNested(this, linkBackToOwner, existingNode);
                RequireLinkHandlerHook();
            }
        }

        private async Task AddLinksToNewNestedChildAsync(ICoreDataObject childCoreDataObject, ICoreLink childToOwnerLink)
        {
            await childCoreDataObject.InternalLinks.AddLinkAsync(childToOwnerLink);
        }

        /// <summary>
        /// The back link is added again only if the owner still has an uncommitted link to the
        /// child with this definition. Every other uncommitted link from the owner to the child is
        /// then mirrored as a reversed link on the child that points to the owner.
        /// </summary>
        private async Task RestoreLinksToExistingNestedChildAsync(ICoreDataObject childCoreDataObject, ICoreLink childToOwnerLink, ICoreLinkDefinition ownerToChildLinkDefinition)
        {
            if (_linkHandler.UncommittedLinks.Added.Any(link => link.TargetEquals(childCoreDataObject) && link.Definition.Equals(ownerToChildLinkDefinition)))
            {
                var linkResult = await childCoreDataObject.InternalLinks.AddLinkAsync(childToOwnerLink);
            }

            foreach (var linkToRecreate in _linkHandler.UncommittedLinks.Added.Where(
                link => link.TargetEquals(childCoreDataObject) && link.Definition != ownerToChildLinkDefinition))
            {
                if (childCoreDataObject.Links.TryReverseLinkDefinition(linkToRecreate.Definition, out var linkDefinitionFromChild))
                {
                    var linkResult = await childCoreDataObject.Links.AddLinkAsync(CoreDataObject, linkDefinitionFromChild);
                }
            }
        }

        /// <summary>
        /// new List copies the edges, so later changes here do not alter existingNode's collection.
        /// </summary>
        void ICoreEditingHandler.BecomeNested(ICoreEditingOwner owner, ICoreLink childToOwnerLink, ICoreEditingNode existingNode)
        {
            _owner = owner;
            _childToOwnerLink = childToOwnerLink;
            _childEdges = new List<ICoreEditingEdge>(existingNode?.Edges ?? Enumerable.Empty<ICoreEditingEdge>());

            RequireLinkHandlerHook();
        }

        public bool Matches(ObjectType objectType, GUID guid)
        {
            return CoreDataObject.ObjectType == objectType && CoreDataObject.GGUID == guid;
        }

        /// <summary>
        /// Walks up the owner chain. For chain R -&gt; A -&gt; B, B.HasPredecessor(R) first checks
        /// whether A matches, which fails. It then asks A, whose owner R matches, so it returns
        /// true. A root always returns false.
        /// </summary>
        public bool HasPredecessor(ObjectType objectType, GUID guid)
        {
            if (!HasOwner)
            {
                return false;
            }

            if (_owner.Matches(objectType, guid))
            {
                return true;
            }

            return _owner.HasPredecessor(objectType, guid);
        }

        /// <summary>
        /// Snapshots this node as a child node with its type, GUID, edges and the feature flag. The
        /// owner receives it with the gathered extra link changes, or empty changes, and the field
        /// is cleared afterwards so the changes are not passed twice.
        /// </summary>
        private async Task AttachSavedSelfToOwnerAsync()
        {
            var childNode = new CoreEditingChildNode(CoreDataObject.ObjectType, CoreDataObject.GGUID, _childEdges, _serverFeatureSet.ManualCommittingOfUncommittedDataObjects.IsAvailable);

            await _owner.AttachChildAsync(childNode, _childToOwnerLink, _additionalLinkChangesToOwner ?? CoreLinkChanges.Empty);

            _additionalLinkChangesToOwner = null;
        }

        private void DetachDeletedSelfFromOwner()
        {
            _owner.DetachChild(CoreDataObject.ObjectType, CoreDataObject.GGUID, true);
        }

        /// <summary>
        /// Null on either side never matches.
        /// </summary>
        private bool IsChildToOwnerLink(ICoreLink link)
        {
            return link != null && _childToOwnerLink != null && link.Equals(_childToOwnerLink);
        }

        /// <summary>
        /// A link to the owner is held back from commit if it is the child-to-owner link. It is
        /// also held back if it is a removal whose definition has no target reference as field
        /// dependency. CanCommitLink uses this.
        /// </summary>
        private bool IsNonCommittableLinkToOwner(ICoreLink link, CoreLinkChange change)
        {
            return HasOwner &&
                link.TargetEquals(_owner.CoreDataObject) &&
                (IsChildToOwnerLink(link) || (change == CoreLinkChange.Removed && !link.Definition.HasTargetReferenceAsFieldDependency));
        }

        /// <summary>
        /// Keeps only the changes that target the owner, excluding the child-to-owner link, which
        /// the owner creates itself on attach.
        /// </summary>
        private void CollectAdditionalLinkChangesToOwner(ICoreLinkChanges linkChanges)
        {
            bool IsAdditionalLinkToOwner(ICoreLink link)
            {
                return !IsChildToOwnerLink(link) && link.TargetEquals(_owner.CoreDataObject);
            }

            _additionalLinkChangesToOwner = new CoreLinkChanges(linkChanges.Added.Where(IsAdditionalLinkToOwner), linkChanges.Removed.Where(IsAdditionalLinkToOwner));
        }

        /// <summary>
        /// Reset first so that a list from an earlier commit is never reused; the list stays null
        /// unless at least one reversed definition has field dependencies.
        /// </summary>
        private void CollectChildLinksWithFieldDependencies(ICoreLinkChanges linksToCommit)
        {
            _childLinksWithFieldDependencies = null;

            foreach (var addedLink in linksToCommit.Added)
            {
                if (_linkHandler.TryReverseLinkDefinition(addedLink.Definition, out var reversedLinkDefinition))
                {
                    if (reversedLinkDefinition.HasFieldDependencies)
                    {
                        if (_childLinksWithFieldDependencies == null)
                        {
                            _childLinksWithFieldDependencies = new List<ICoreLink>();
                        }

                        _childLinksWithFieldDependencies.Add(addedLink);
                    }
                }
            }
        }

        /// <summary>
        /// Grouping by target type and GUID loads and saves each child once. Three links, two to
        /// child X and one to Y, give two groups.
        /// </summary>
        private async Task UpdateChildrenWithLinkFieldDependenciesAsync()
        {
            if (_childLinksWithFieldDependencies == null)
            {
                return;
            }

            var linksGroupedByChild = _childLinksWithFieldDependencies.GroupBy(link => (link.TargetObjectType, link.TargetGuid)).ToArray();

            for (var i = 0; i < linksGroupedByChild.Length; i++)
            {
                var linksGroup = linksGroupedByChild[i];
                await UpdateChildLinkFieldDependenciesAsync(linksGroup.Key.Item1, linksGroup.Key.Item2, linksGroup);
            }
        }

        /// <summary>
        /// Loads the child as an editing clone and adds the reversed links pointing back to this
        /// object. The child is written only if that made it dirty. A failure is logged and
        /// swallowed, so other children and the owner's save go on.
        /// </summary>
        private async Task UpdateChildLinkFieldDependenciesAsync(ObjectType childObjectType, GUID childGuid, IEnumerable<ICoreLink> linksToChild)
        {
            var childCoreDataObject = await GetChildEditingCoreDataObjectAsync(childObjectType, childGuid);

            if (childCoreDataObject == null)
            {
                return;
            }
            
            try
            {
                foreach (var linkToChild in linksToChild)
                {
                    if (_linkHandler.TryReverseLinkDefinition(linkToChild.Definition, out var linkDefinitionToParent))
                    {
                        await childCoreDataObject.Links.AddLinkAsync(CoreDataObject, linkDefinitionToParent);
                    }
                }

                if (childCoreDataObject.WrappedDataObject is ISavingDataObject savingDataObject)
                {
                    if (savingDataObject.IsDirty)
                    {
                        await _backend.UpdateDataObject(savingDataObject, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed updating field dependencies {childObjectType.Name} {childGuid}.", ex);
            }
        }

        /// <summary>
        /// Returns null on any failure, which the caller treats as "skip this child".
        /// </summary>
        private async Task<ICoreDataObject> GetChildEditingCoreDataObjectAsync(ObjectType objectType, GUID guid)
        {
            try
            {
                var dataObject = await _backend.GetDataObject(objectType.Name, guid, false, false, false, null, null);
                // An editing clone is needed because links are added to it and it is then saved.
                var cached = _coreDataObjectFactory.Create(dataObject, objectType);
                return _coreDataObjectFactory.CloneForEditing(cached);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed downloading link target {objectType.Name} {guid}.", ex);

                return null;
            }
        }

        /// <summary>
        /// Stops if the existing object still requires committing. Otherwise it publishes all
        /// descendants of this node, but not the node itself, moves its uncommitted links onto the
        /// existing object and, for a stored object, removes its edge from the owner.
        /// </summary>
        public async Task ReplaceWithExistingAsync(IDataObjectRepository dataObjectRepository, ICoreDataObject existingCoreDataObject)
        {
            if (existingCoreDataObject.Editing.Node.RequiresCommitting)
            {
                return;
            }

            await PublishUncommittedDataObjectsAsync(GetChildNodesDepthFirstPostOrder(_childEdges));

            await TakeOverLinksAsync(dataObjectRepository, existingCoreDataObject);

            if (HasOwner)
            {
                if (!CoreDataObject.IsNew)
                {
                    _owner.DetachChild(CoreDataObject.ObjectType, CoreDataObject.GGUID, false);
                }
            }
        }

        /// <summary>
        /// The uncommitted child-to-owner link becomes an owner link to the existing object, using
        /// the reversed definition. Every other uncommitted link is added to a clone of the
        /// existing object, which is saved only if at least one add succeeded.
        /// </summary>
        private async Task TakeOverLinksAsync(IDataObjectRepository dataObjectRepository, ICoreDataObject existingCoreDataObject)
        {
            var existingCoreDataObjectClone = _coreDataObjectFactory.CloneForEditing(existingCoreDataObject);
            var linksToSave = false;

            foreach (var addedUncommittedLink in _linkHandler.UncommittedLinks.Added)
            {
                if (addedUncommittedLink.Equals(_childToOwnerLink))
                {
                    if (_owner != null && _owner.CoreDataObject.Links.TryReverseLinkDefinition(_childToOwnerLink.Definition, out var ownerToChildLinkDefinition))
                    {
                        var linkResult = await _owner.CoreDataObject.Links.AddLinkAsync(existingCoreDataObject.ObjectType, existingCoreDataObject.GGUID, ownerToChildLinkDefinition);
                    }
                }
                else
                {
                    var linkResult = await existingCoreDataObjectClone.Links.AddLinkAsync(addedUncommittedLink.TargetObjectType, addedUncommittedLink.TargetGuid, addedUncommittedLink.Definition);
                    linksToSave = linksToSave || (linkResult != null && linkResult.Success);
                }
            }

            if (linksToSave)
            {
                await dataObjectRepository.UpdateAsync(existingCoreDataObjectClone, true, null);
            }
        }

        /// <summary>
        /// An object with an owner or with children takes part in the tree; this gates the
        /// uncommitted flag and publishing on save.
        /// </summary>
        private bool IsPartOfEditingTree => HasOwner || _childEdges.Any();

        /// <summary>
        /// Descendants of this node that are not yet in the root's tree, for example children
        /// attached under a nested owner that is not yet saved.
        /// </summary>
        public IEnumerable<ICoreEditingChildNode> NewDescendants => GetDescendantsNotAttachedToRootTree();

        /// <summary>
        /// Ignores the child if its link definition cannot be reversed. For a single-target
        /// definition, a different child on the same definition is detached first, so the new child
        /// replaces it. Any earlier edge for this same child and definition is detached as a
        /// reattach before the new edge is added.
        /// </summary>
        public async Task AttachChildAsync(ICoreEditingChildNode childNode, ICoreLink childToOwnerLink, ICoreLinkChanges additionalChangedLinksToOwner)
        {
            if (!_linkHandler.TryReverseLinkDefinition(childToOwnerLink.Definition, out var ownerToChildLinkDefinition))
            {
                return;
            }

            if (!ownerToChildLinkDefinition.MultipleTargetsAllowed)
            {
                var childEdgeWithSameLinkDef = _childEdges.FirstOrDefault(edge => !edge.TargetNode.Matches(childNode.ObjectType, childNode.Guid) && edge.TargetLinkDefinition == ownerToChildLinkDefinition);
                if (childEdgeWithSameLinkDef != null)
                {
                    DetachChild(childEdgeWithSameLinkDef, false, false);
                }
            }

            // childWillReattach is true here, so only managed links are dropped and the child's
            // uncommitted links are kept.
            DetachChild(childNode.ObjectType, childNode.Guid, ownerToChildLinkDefinition, false, true);

            // The edge is added before its links, so without this CanAddLink would find the new
            // edge and deny the owner's link to the child.
            _currentManipulatingNode = childNode;

            try
            {
                _childEdges.Add(new CoreEditingEdge(childNode, ownerToChildLinkDefinition));

                await UpdateLinksFromAttachedChildAsync(childNode, ownerToChildLinkDefinition, additionalChangedLinksToOwner);

                if (childNode.IsUncommitted)
                {
                    ProcessLinkChangesFromUncommittedChild(childNode, additionalChangedLinksToOwner);
                }
            }
            finally
            {
                _currentManipulatingNode = null;

                // Raised in finally, so listeners hear about the edge even if updating links
                // throws.
                RaiseChildrenChanged();
            }
        }

        /// <summary>
        /// Adds a managed link from owner to child and mirrors the child's extra links to the
        /// owner. An added link is mirrored unless the owner is stored and the definition has a
        /// target reference as field dependency. A removed link is undone only if the owner is new
        /// or has that link among its uncommitted additions.
        /// </summary>
        private async Task UpdateLinksFromAttachedChildAsync(
            ICoreEditingNode childNode, ICoreLinkDefinition ownerToChildLinkDefinition, ICoreLinkChanges additionalChangedLinksFromChild)
        {
            // The managed-link wrapper marks links created by the tree, which DetachChild uses to
            // tell them apart on reattach.
            var childLink = new CoreEditingManagedLink(_linkHandler.CreateLink(childNode.ObjectType, childNode.Guid, ownerToChildLinkDefinition));
            await _linkHandler.AddLinkAsync(childLink);

            foreach (var additionalAddedLink in additionalChangedLinksFromChild.Added)
            {
                if (CoreDataObject.IsNew || !additionalAddedLink.Definition.HasTargetReferenceAsFieldDependency)
                {
                    if (_linkHandler.TryReverseLinkDefinition(additionalAddedLink.Definition, out var linkDefinition))
                    {
                        var linkToChild = new CoreEditingManagedLink(_linkHandler.CreateLink(childNode.ObjectType, childNode.Guid, linkDefinition));
                        await _linkHandler.AddLinkAsync(linkToChild);
                    }
                }
            }

            foreach (var additionalRemovedLink in additionalChangedLinksFromChild.Removed)
            {
                if (_linkHandler.TryReverseLinkDefinition(additionalRemovedLink.Definition, out var linkDefinitionToChild) &&
                    (CoreDataObject.IsNew || _linkHandler.UncommittedLinks.Added.Any(link => link.TargetObjectType == childNode.ObjectType && link.TargetGuid == childNode.Guid && link.Definition == linkDefinitionToChild)))
                {
                    _linkHandler.RemoveLink(childNode.ObjectType, childNode.Guid, linkDefinitionToChild);
                }
            }
        }

        /// <summary>
        /// Applies to stored owners only, because for a new owner the links were already mirrored
        /// above. It records the field-dependent links an uncommitted child added to this owner,
        /// and forgets the ones the child removed.
        /// </summary>
        private void ProcessLinkChangesFromUncommittedChild(ICoreEditingNode childNode, ICoreLinkChanges additionalChangedLinksFromChild)
        {
            bool LinkFromChildIsCommitted(ICoreLink linkFromChild) { return linkFromChild.Definition.HasTargetReferenceAsFieldDependency; }

            if (CoreDataObject.IsNew)
            {
                return;
            }

            foreach (var addedLinkFromChildAffectingOwner in additionalChangedLinksFromChild.Added.Where(LinkFromChildIsCommitted))
            {
                if (_linksFromUncommittedChildrenWithTargetReferenceToOwner == null)
                {
                    _linksFromUncommittedChildrenWithTargetReferenceToOwner = new Dictionary<ICoreEditingNode, List<ICoreLink>>();
                }

                if (!_linksFromUncommittedChildrenWithTargetReferenceToOwner.TryGetValue(childNode, out var linksFromChildAffectingOwner))
                {
                    linksFromChildAffectingOwner = new List<ICoreLink>();
                    _linksFromUncommittedChildrenWithTargetReferenceToOwner[childNode] = linksFromChildAffectingOwner;
                }

                linksFromChildAffectingOwner.Add(addedLinkFromChildAffectingOwner);
            }

            foreach (var removedLinkFromChildAffectingOwner in additionalChangedLinksFromChild.Removed.Where(LinkFromChildIsCommitted))
            {
                if (_linksFromUncommittedChildrenWithTargetReferenceToOwner != null &&
                    _linksFromUncommittedChildrenWithTargetReferenceToOwner.TryGetValue(childNode, out var linksFromChildAffectingOwner))
                {
                    linksFromChildAffectingOwner.Remove(removedLinkFromChildAffectingOwner);
                }
            }
        }

        /// <summary>
        /// Matches the first edge by type and GUID only, whatever its link definition.
        /// </summary>
        public void DetachChild(ObjectType objectType, GUID guid, bool childDeleted)
        {
            var edgeToRemove = _childEdges.FirstOrDefault(edge => edge.TargetNode.Matches(objectType, guid));
            if (edgeToRemove != null)
            {
                DetachChild(edgeToRemove, childDeleted, false);
            }
        }

        /// <summary>
        /// Also requires the edge's link definition to match.
        /// </summary>
        private void DetachChild(ObjectType objectType, GUID guid, ICoreLinkDefinition ownerToChildLinkDefinition, bool childDeleted, bool childWillReattach)
        {
            var edgeToRemove = _childEdges.FirstOrDefault(edge => edge.TargetNode.Matches(objectType, guid) && edge.TargetLinkDefinition == ownerToChildLinkDefinition);
            if (edgeToRemove != null)
            {
                DetachChild(edgeToRemove, childDeleted, childWillReattach);
            }
        }

        /// <summary>
        /// Removes the edge and its main link. If the child was deleted, or is an uncommitted child
        /// that will not reattach, all its uncommitted links are removed. A committed child that is
        /// not deleted and not reattaching keeps them, and the method returns early. On reattach,
        /// only managed links are removed, except field-dependent ones on a stored owner.
        /// </summary>
        private void DetachChild(ICoreEditingEdge edgeToRemove, bool childDeleted, bool childWillReattach)
        {
            _currentManipulatingNode = edgeToRemove.TargetNode;

            var raiseChildrenChanged = false;

            try
            {
                // Changes are raised only when an edge was actually in the list.
                raiseChildrenChanged = _childEdges.Remove(edgeToRemove);

                _linkHandler.RemoveLink(edgeToRemove.TargetNode.ObjectType, edgeToRemove.TargetNode.Guid, edgeToRemove.TargetLinkDefinition);

                bool BelongsToDetachedChild(ICoreLink link) { return link.TargetObjectType == edgeToRemove.TargetNode.ObjectType && link.TargetGuid == edgeToRemove.TargetNode.Guid; }

                var detachUncommittedChild = !childWillReattach && edgeToRemove.TargetNode.IsUncommitted;
                var removeLinksFromChild = childDeleted || detachUncommittedChild;

                if (!childWillReattach && !removeLinksFromChild)
                {
                    return;
                }

                // ToArray takes a copy, so removing links inside the loop does not change the
                // sequence being enumerated.
                foreach (var addedUncommittedLink in _linkHandler.UncommittedLinks.Added.Where(BelongsToDetachedChild).ToArray())
                {
                    if (removeLinksFromChild)
                    {
                        _linkHandler.RemoveLink(addedUncommittedLink);
                    }
                    else if (addedUncommittedLink is CoreEditingManagedLink)
                    {
                        if (!(!CoreDataObject.IsNew && _linkHandler.TryReverseLinkDefinition(addedUncommittedLink.Definition, out var addedBackUncommittedLinkDefinition)
                            && addedBackUncommittedLinkDefinition.HasTargetReferenceAsFieldDependency))
                        {
                            _linkHandler.RemoveLink(addedUncommittedLink);
                        }
                    }
                }

                // For an uncommitted child, removes the owner's links that mirror the recorded
                // field-dependent links and then drops the entry, so it cannot be applied twice.
                if (edgeToRemove.TargetNode.IsUncommitted && _linksFromUncommittedChildrenWithTargetReferenceToOwner != null && _linksFromUncommittedChildrenWithTargetReferenceToOwner.TryGetValue(edgeToRemove.TargetNode, out var linksToDetachedChild))
                {
                    foreach (var linkToDetachedChild in linksToDetachedChild)
                    {
                        if (_linkHandler.TryReverseLinkDefinition(linkToDetachedChild.Definition, out var linkDefinitionToDetachedChild))
                        {
                            _linkHandler.RemoveLink(edgeToRemove.TargetNode.ObjectType, edgeToRemove.TargetNode.Guid, linkDefinitionToDetachedChild);
                        }
                    }

                    _linksFromUncommittedChildrenWithTargetReferenceToOwner.Remove(edgeToRemove.TargetNode);
                }
            }
            finally
            {
                _currentManipulatingNode = null;

                if (raiseChildrenChanged)
                {
                    RaiseChildrenChanged();
                }
            }
        }

        private ICoreEditingNode GetChildNode(ObjectType objectType, GUID guid)
        {
            return _childEdges.FirstOrDefault(edge => edge.TargetNode.Matches(objectType, guid))?.TargetNode;
        }

        /// <summary>
        /// Lazy recursive post-order: every child subtree first, then the node itself.
        /// </summary>
        private IEnumerable<ICoreEditingNode> GetNodesDepthFirstPostOrder(ICoreEditingNode node)
        {
            foreach (var childNode in GetChildNodesDepthFirstPostOrder(node.Edges))
            {
                yield return childNode;
            }

            yield return node;
        }

        private IEnumerable<ICoreEditingNode> GetChildNodesDepthFirstPostOrder(IEnumerable<ICoreEditingEdge> edges)
        {
            return edges.SelectMany(edge => GetNodesDepthFirstPostOrder(edge.TargetNode));
        }

        /// <summary>
        /// Searches the root's tree and then this node's own subtree, which may not be attached to
        /// the root yet. A match requires the same type, GUID and link definition.
        /// </summary>
        private bool TryFindEdgeInWholeTree(ObjectType objectType, GUID guid, ICoreLinkDefinition linkDefinition, out ICoreEditingEdge foundEdge)
        {
            foundEdge = GetDescendantEdges(RootNode).Concat(GetDescendantEdges(this)).FirstOrDefault(edge => edge.Matches(objectType, guid, linkDefinition));

            return foundEdge != null;
        }

        /// <summary>
        /// Post-order over edges: an edge is yielded after all edges below its target.
        /// </summary>
        internal static IEnumerable<ICoreEditingEdge> GetDescendantEdges(ICoreEditingNode node)
        {
            foreach (var edge in node.Edges)
            {
                foreach (var descEdge in GetDescendantEdges(edge.TargetNode))
                {
                    yield return descEdge;
                }

                yield return edge;
            }
        }

        /// <summary>
        /// For a nested node, subtracts the root's descendants using the type-and-GUID comparer, so
        /// equal nodes in different instances are treated as the same.
        /// </summary>
        private IEnumerable<ICoreEditingChildNode> GetDescendantsNotAttachedToRootTree()
        {
            return IsRoot
                ? GetDescendantChildNodes(Node)
                : GetDescendantChildNodes(Node).Except(GetDescendantChildNodes(RootNode), CoreEditingChildNodeEqualityComparer.Instance);
        }

        internal static IEnumerable<ICoreEditingChildNode> GetDescendantChildNodes(ICoreEditingNode parentNode)
        {
            foreach (var child in parentNode.Children)
            {
                foreach (var childNode in GetDescendantChildNodes(child))
                {
                    yield return childNode;
                }

                yield return child;
            }
        }

        public ICoreEditingNode Node => this;

        ObjectType ICoreEditingNode.ObjectType => CoreDataObject.ObjectType;

        GUID ICoreEditingNode.Guid => CoreDataObject.GGUID;

        /// <summary>
        /// Falls back to the server feature flag until OnCommitted fixes it at false.
        /// </summary>
        bool ICoreEditingNode.RequiresCommitting => _requiresCommitting ?? _serverFeatureSet.ManualCommittingOfUncommittedDataObjects.IsAvailable;

        IEnumerable<ICoreEditingChildNode> ICoreEditingNode.Children => _childEdges.Select(edge => edge.TargetNode);

        /// <summary>
        /// Compares child nodes by type and GUID; null on either side is never equal.
        /// </summary>
        private class CoreEditingChildNodeEqualityComparer : IEqualityComparer<ICoreEditingChildNode>
        {
            public static readonly CoreEditingChildNodeEqualityComparer Instance = new CoreEditingChildNodeEqualityComparer();

            public bool Equals(ICoreEditingChildNode left, ICoreEditingChildNode right)
            {
                if (left == null || right == null)
                {
                    return false;
                }

                return left.Matches(right.ObjectType, right.Guid);
            }

            public int GetHashCode(ICoreEditingChildNode node)
            {
                unchecked
                {
                    // unchecked lets the multiply wrap on overflow instead of throwing; a null
                    // type or GUID adds 0.
                    return ((node?.ObjectType != null ? node.ObjectType.GetHashCode() : 0) * 397) ^ (node?.Guid != null ? node.Guid.GetHashCode() : 0);
                }
            }
        }

        /// <summary>
        /// Never a root, has no children or edges, matches nothing and ignores nesting, so tree
        /// walks that reach it stop there.
        /// </summary>
        private class NullCoreEditingHandler : NullCoreDataHandlerBase, ICoreEditingHandler, ICoreEditingNode
        {
            public bool IsRoot => false;

            public bool IsNestedAndUncommitted => false;

            public ICoreEditingNode Node => this;

            public Task NestAsync(ICoreDataObject coreDataObjectToNest, ICoreLinkDefinition linkDefinitionToCoreDataObjectToNest)
            {
                return Task.CompletedTask;
            }

            public Task ReplaceWithExistingAsync(IDataObjectRepository dataObjectRepository, ICoreDataObject existingCoreDataObject)
            {
                return Task.CompletedTask;
            }

            void ICoreEditingHandler.BecomeNested(ICoreEditingOwner owner, ICoreLink childToOwnerLink, ICoreEditingNode existingNode)
            {
            }

            ObjectType ICoreEditingNode.ObjectType => null;

            GUID ICoreEditingNode.Guid => null;

            bool ICoreEditingNode.RequiresCommitting => false;

            IEnumerable<ICoreEditingChildNode> ICoreEditingNode.Children => Enumerable.Empty<ICoreEditingChildNode>();

            public event EventHandler ChildrenChanged { add { } remove { } }

            IReadOnlyCollection<ICoreEditingEdge> ICoreEditingNode.Edges => Array.Empty<ICoreEditingEdge>();

            public IEnumerable<ICoreEditingChildNode> NewDescendants => Enumerable.Empty<ICoreEditingChildNode>();

            bool ICoreEditingNode.TryGetChild(ICoreLink linkToChild, out ICoreEditingChildNode child)
            {
                child = null;
                return false;
            }

            bool ICoreEditingNode.Matches(ObjectType objectType, GUID guid)
            {
                return false;
            }

            void ICoreEditingNode.OnCommitted()
            {
            }
        }

        /// <summary>
        /// Delegates every member, including equality and hashing, to the wrapped link; only the
        /// wrapper's type is used, to mark links created by the tree.
        /// </summary>
        private class CoreEditingManagedLink : ICoreLink, IEquatable<ICoreLink>
        {
            private readonly ICoreLink _wrappedLink;

            public CoreEditingManagedLink(ICoreLink link)
            {
                _wrappedLink = link;
            }

            public ObjectType TargetObjectType => _wrappedLink.TargetObjectType;

            public GUID TargetGuid => _wrappedLink.TargetGuid;

            public ICoreLinkDefinition Definition => _wrappedLink.Definition;

            public async Task<ICoreDataObject> GetTargetCoreDataObjectAsync()
            {
                return await _wrappedLink.GetTargetCoreDataObjectAsync();
            }

            public bool TargetEquals(ICoreDataObject coreDataObject)
            {
                return _wrappedLink.TargetEquals(coreDataObject);
            }

            public bool Equals(ICoreLink other)
            {
                return _wrappedLink.Equals(other);
            }

            public override int GetHashCode()
            {
                return _wrappedLink.GetHashCode();
            }
        }

        public event EventHandler ChildrenChanged;

        IReadOnlyCollection<ICoreEditingEdge> ICoreEditingNode.Edges => _childEdges;

        /// <summary>
        /// A child is found only when the edge matches the link's target type, GUID and definition.
        /// </summary>
        bool ICoreEditingNode.TryGetChild(ICoreLink linkToChild, out ICoreEditingChildNode child)
        {
            if (linkToChild == null)
            {
                child = null;
                return false;
            }

            child = _childEdges.FirstOrDefault(edge => edge.Matches(linkToChild.TargetObjectType, linkToChild.TargetGuid, linkToChild.Definition))?.TargetNode;

            return child != null;
        }

        /// <summary>
        /// Called after publishing, so RequiresCommitting stays false from then on.
        /// </summary>
        void ICoreEditingNode.OnCommitted()
        {
            _requiresCommitting = false;
        }

        private void RaiseChildrenChanged()
        {
            ChildrenChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RequireLinkHandlerHook()
        {
            if (_linkHandlerHookRegistered)
            {
                return;
            }

            _linkHandler.RegisterHook(this);

            _linkHandlerHookRegistered = true;
        }

        /// <summary>
        /// Checks are skipped during a batched change or when the target has no GUID. A link to any
        /// predecessor is denied, since the chain would point back up to it. A link whose type,
        /// GUID and definition match an edge anywhere in the tree is also denied, unless that edge
        /// belongs to the node being attached right now.
        /// </summary>
        CoreLinkHandlerHookQueryResult ICoreLinkHandlerHook.CanAddLink(ICoreDataObject coreDataObject, ICoreLink link)
        {
            if (!CoreDataObject.IsBatchedChangeInProgress && link.TargetGuid != null)
            {
                if (HasPredecessor(link.TargetObjectType, link.TargetGuid))
                {
                    return CoreLinkHandlerHookQueryResult.Deny(Strings.ErrorMessageNestedEditLinkToEditingParentDataObjectNoPossible);
                }

                if (TryFindEdgeInWholeTree(link.TargetObjectType, link.TargetGuid, link.Definition, out var foundEdge) && foundEdge.TargetNode != _currentManipulatingNode)
                {
                    return CoreLinkHandlerHookQueryResult.Deny(Strings.ErrorMessageNestedEditLinkOfSameTypeNotPossible);
                }
            }

            return CoreLinkHandlerHookQueryResult.Allow;
        }

        /// <summary>
        /// Keeps the child-to-owner link in place while nested.
        /// </summary>
        bool ICoreLinkHandlerHook.CanRemoveLink(ICoreDataObject coreDataObject, ICoreLink link)
        {
            return !IsChildToOwnerLink(link);
        }

        bool ICoreLinkHandlerHook.CanCommitLink(ICoreDataObject coreDataObject, ICoreLink link, CoreLinkChange linkChange)
        {
            return !IsNonCommittableLinkToOwner(link, linkChange);
        }

        /// <summary>
        /// Completes without action in every branch.
        /// </summary>
        Task ICoreLinkHandlerHook.LinkAddedAsync(ICoreDataObject coreDataObject, ICoreLink link)
        {
            if (_currentManipulatingNode == null || link.TargetGuid == null || _currentManipulatingNode.Matches(link.TargetObjectType, link.TargetGuid))
            {
                return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A link removed from outside detaches the matching edge; removals for the node this
        /// handler is changing are skipped so DetachChild is not entered again.
        /// </summary>
        void ICoreLinkHandlerHook.LinkRemoved(ICoreDataObject coreDataObject, ICoreLink link)
        {
            if (_currentManipulatingNode != null && link.TargetGuid != null && _currentManipulatingNode.Matches(link.TargetObjectType, link.TargetGuid))
            {
                return;
            }

            DetachChild(link.TargetObjectType, link.TargetGuid, link.Definition, false, false);
        }

        /// <summary>
        /// Runs before the save writes links; the gathered changes are used in OnAfterSaveAsync and
        /// AttachSavedSelfToOwnerAsync.
        /// </summary>
        Task ICoreLinkHandlerHook.LinksCommittingAsync(ICoreDataObject coreDataObject, ICoreLinkChanges linksToCommit)
        {
            if (HasOwner)
            {
                CollectAdditionalLinkChangesToOwner(linksToCommit);
            }

            CollectChildLinksWithFieldDependencies(linksToCommit);

            return Task.CompletedTask;
        }
    }
}

/*
 * Tracks the primary-link parent chain of one core data object and keeps it in step with the
 * object's ordinary links. The stored chain is loaded from the backend into _originalParents when
 * first needed. While the object is being edited, SetParentsAsync keeps a pending chain in
 * _dirtyParents and replaces the single link to the immediate parent in the link handler, muting
 * its own LinkChanged listener so the swap is not handled again as an outside change. Links that
 * other code adds or removes are folded into the chain when they use the primary link definition
 * for their target type. When the link handler applies dirty links, the pending chain becomes the
 * stored one.
 */
#region references

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util.Event;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Linking;
using LorleRix.Backend.Interface.Server.Feature;
using LorleRix.DomainEntity;

#endregion

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
    #region CorePrimaryLinkHandler

    internal class CorePrimaryLinkHandler : CoreDataHandlerBase, ICorePrimaryLinkHandler
    {
        #region constructors

        /// <summary>
        /// Every dependency is stored first, because InitializeParentTypes reads the repositories
        /// and the listener attaches to the link handler.
        /// </summary>
        public CorePrimaryLinkHandler(IBackend backend, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICoreLinkDefinitionRepository coreLinkDefinitionRepository,
            IServerFeatureSet serverFeatureSet,
            IBackendLinkHandler backendLinkHandler,
            ICoreInternalLinkHandler linkHandler, 
            IWrappingCoreDataObject wrappingCoreDataObject)
            : base(wrappingCoreDataObject)
        {
            _backend = backend;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreLinkDefinitionRepository = coreLinkDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _backendLinkHandler = backendLinkHandler;
            _linkHandler = linkHandler;

            // Must run before the listener is created, because OnLinkChanged uses
            // _primaryLinkDefinitions to decide which link events concern the parent chain.
            InitializeParentTypes();

            // Attaches OnLinkChanged to the link handler's LinkChanged event by name;
            // ExecuteSuppressed on this listener lets the class change links without its own
            // handler reacting.
            _linkChangeListener = new SuppressableEventListener<ICoreInternalLinkHandler, ICoreDataObject, CoreLinkChangedEventArgs>(_linkHandler, "LinkChanged", OnLinkChanged);

            // Only an editing object builds up a pending chain, so only editing objects need to
            // commit it when dirty links are applied.
            if (CoreDataObject.IsEditingObject)
            {
                _linkHandler.ApplyingDirtyLinks += OnApplyingDirtyLinks;
            }
        }
        #endregion

        #region fields

        private readonly IBackend _backend;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreLinkDefinitionRepository _coreLinkDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly ICoreInternalLinkHandler _linkHandler;
        private readonly SuppressableEventListener<ICoreInternalLinkHandler, ICoreDataObject, CoreLinkChangedEventArgs> _linkChangeListener;

        /// <summary>
        /// Maps each allowed parent type to the primary link definition from this object's type to
        /// that parent type; a LinkChanged event counts as a parent change only if it matches an
        /// entry here.
        /// </summary>
        private readonly IDictionary<ObjectType, ICoreLinkDefinition> _primaryLinkDefinitions = new Dictionary<ObjectType, ICoreLinkDefinition>();

        /// <summary>
        /// Null until the chain is first loaded from the backend.
        /// </summary>
        private ICorePrimaryLinkParents _originalParents;
        /// <summary>
        /// Non-null only while a pending chain set during editing has not yet been applied.
        /// </summary>
        private ICorePrimaryLinkParents _dirtyParents;
        /// <summary>
        /// The link to the immediate parent, that is, the last entry of the current chain; it is
        /// the link that is removed when the parent changes.
        /// </summary>
        private ICoreLink _parentLink;

        #endregion

        #region initialization

        /// <summary>
        /// A null list of parent type names leaves the map empty, so no link event is treated as a
        /// parent change. A name that does not resolve to a type, or a type with no primary link
        /// definition, is skipped.
        /// </summary>
        private void InitializeParentTypes()
        {
            _primaryLinkDefinitions.Clear();

            var primaryLinkParentTypes = CoreDataObject.ObjectTypeDefinition.PrimaryLinkParenTypeNames;
            if (primaryLinkParentTypes == null)
            {
                return;
            }

            foreach (var objectTypeName in primaryLinkParentTypes)
            {
                ObjectType targetObjectType;
                if (!_objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out targetObjectType))
                {
                    continue;
                }

                var primaryLinkDefinition = _coreLinkDefinitionRepository.GetPrimaryLinkDefinition(CoreDataObject.ObjectType, targetObjectType);
                if (primaryLinkDefinition != null)
                {
                    _primaryLinkDefinitions[targetObjectType] = primaryLinkDefinition;
                }
            }
        }

        #endregion

        #region ICorePrimaryLinkHandler implementation

        /// <summary>
        /// A pending chain takes precedence. Otherwise each call reloads the chain from the
        /// backend, which also rebuilds _parentLink from the last entry of the reloaded chain.
        /// </summary>
        public async Task<ICorePrimaryLinkParents> GetParentsAsync()
        {
            if (_dirtyParents != null)
            {
                return _dirtyParents;
            }

            await LoadOriginalParentsAsync();

            return _originalParents;
        }

        /// <summary>
        /// Ignored for objects that are not being edited. The stored chain is loaded first so that
        /// _parentLink holds the existing link to remove and the event has a previous chain to
        /// report.
        /// </summary>
        public async Task SetParentsAsync(ICorePrimaryLinkParents primaryLinkParents)
        {
            if (!CoreDataObject.IsEditingObject)
            {
                return;
            }

            if (_originalParents == null)
            {
                await LoadOriginalParentsAsync();
            }
            
            // Suppressed so that the RemoveLink and AddLink below are not received by
            // OnLinkChanged and handled a second time as outside changes.
            _linkChangeListener.ExecuteSuppressed(() =>
            {
                if (_parentLink != null)
                {
                    _linkHandler.RemoveLink(_parentLink);
                    _parentLink = null;
                }

                // An empty chain removes the old link and adds none. Otherwise only the last
                // entry, the immediate parent, gets a link; if no primary link definition connects
                // the two types, no link is added but the pending chain is still recorded.
                if (primaryLinkParents.Any())
                {
                    _parentLink = ConstructLinkToParent(primaryLinkParents.Last());
                    if (_parentLink != null)
                    {
                        _linkHandler.AddLink(_parentLink);
                    }
                }

                UpdateDirtyParents(primaryLinkParents);
            });
        }

        /// <summary>
        /// AsReadOnly hands over a copy, so the caller can keep changing its mutable chain without
        /// affecting the pending chain stored here.
        /// </summary>
        public async Task SetParentsAsync(IMutableCorePrimaryLinkParents mutablePrimaryLinkParents)
        {
            await SetParentsAsync(mutablePrimaryLinkParents.AsReadOnly());
        }

        #endregion

        #region load/modify parents

        /// <summary>
        /// Builds a new chain from the backend and replaces _originalParents with it, then rebuilds
        /// _parentLink from its last entry. The rebuilt link is a new wrapper object;
        /// CoreLinkWithParentCaption delegates equality to the link it wraps, and the removal
        /// handler relies on that comparison.
        /// </summary>
        private async Task LoadOriginalParentsAsync()
        {
            var primaryLinkParents = new CorePrimaryLinkParents(_backend, _objectTypeDefinitionRepository, _serverFeatureSet, _backendLinkHandler);
            await primaryLinkParents.InitializeAsync(CoreDataObject.ObjectTypeDefinition, CoreDataObject.GGUID);

            _originalParents = primaryLinkParents;

            if (_originalParents != null && _originalParents.Any())
            {
                var lastParentInList = _originalParents.Last();
                _parentLink = ConstructLinkToParent(lastParentInList);
            }
            else
            {
                _parentLink = null;
            }
        }

        /// <summary>
        /// When both this object and its new immediate parent are tasks, the parent's GUID is also
        /// written to the task's ParentTaskGuid field. ParentsChanged then reports the stored chain
        /// as previous and the pending chain as new.
        /// </summary>
        private void UpdateDirtyParents(ICorePrimaryLinkParents newParents)
        {
            _dirtyParents = newParents;
            var lastParent = _dirtyParents.LastOrDefault();
            if (lastParent != null && ((UpperCaseString)lastParent.ObjectType.Name == (UpperCaseString)ObjectTypeNames.Task && (UpperCaseString)CoreDataObject.ObjectTypeName == (UpperCaseString)ObjectTypeNames.Task))
            {
                CoreDataObject[FieldNames.Task.ParentTaskGuid].SetValue(lastParent.Guid);
            }
            TriggerParentsChanged();
        }

        /// <summary>
        /// Used for objects that are not being edited: the event reports the replaced stored chain
        /// against the new one.
        /// </summary>
        private void UpdateOriginalParents(ICorePrimaryLinkParents newParents)
        {
            var oldParents = _originalParents;
            _originalParents = newParents;

            TriggerParentsChanged(oldParents, _originalParents);
        }

        /// <summary>
        /// Wrapping the link keeps the parent's caption with it, so when the link comes back
        /// through LinkChanged its caption can be reused without asking the backend. Returns null
        /// when no primary link definition joins this object's type to the parent's type.
        /// </summary>
        private ICoreLink ConstructLinkToParent(ICorePrimaryLinkParent parent)
        {
            var linkDefinition = _coreLinkDefinitionRepository.GetPrimaryLinkDefinition(CoreDataObject.ObjectType, parent.ObjectType);
            if (linkDefinition == null)
            {
                return null;
            }

            return new CoreLinkWithParentCaption(_linkHandler.CreateLink(parent.ObjectType, parent.Guid, linkDefinition), parent.Caption);
        }

        #endregion

        #region event handling
        
        /// <summary>
        /// Commits the pending chain. The method does nothing when either chain is missing, and no
        /// ParentsChanged event is raised here.
        /// </summary>
        private void OnApplyingDirtyLinks(object sender, EventArgs eventArgs)
        {
            if (_originalParents == null || _dirtyParents == null)
            {
                return;
            }

            _originalParents = _dirtyParents;
            _dirtyParents = null;
        }

        #region PrimaryLinkParentsChanged

        public event PrimaryLinkParentsChangedEventHandler ParentsChanged;

        private void TriggerParentsChanged()
        {
            TriggerParentsChanged(_originalParents, _dirtyParents);
        }

        /// <summary>
        /// Batched records whether the object was inside a batched change when the event was
        /// raised.
        /// </summary>
        private void TriggerParentsChanged(ICorePrimaryLinkParents oldParents, ICorePrimaryLinkParents newParents)
        {
            var eventArgs = new PrimaryLinkParentsChangedEventArgs(CoreDataObject, oldParents, newParents)
            {
                Batched = CoreDataObject.IsBatchedChangeInProgress
            };

            OnParentsChanged(eventArgs);
        }

        private void OnParentsChanged(PrimaryLinkParentsChangedEventArgs eventArgs)
        {
            ParentsChanged?.Invoke(this, eventArgs);
        }

        #endregion

        #region LinkChanged

        /// <summary>
        /// Only links whose target type is an allowed parent type and whose definition is that
        /// type's primary definition are handled. The handler tasks are not awaited, so this method
        /// returns before the chain is updated. Change kinds other than Added and Removed are
        /// ignored.
        /// </summary>
        private void OnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            ICoreLinkDefinition primaryLinkDefinition;
            if (!_primaryLinkDefinitions.TryGetValue(eventArgs.Link.TargetObjectType, out primaryLinkDefinition) ||
                eventArgs.Link.Definition != primaryLinkDefinition)
            {
                return;
            }

            switch (eventArgs.Change)
            {
                case CoreLinkChange.Added:
                    HandleExternallyAddedPrimaryLinkAsync(eventArgs.Link).Forget();
                    break;

                case CoreLinkChange.Removed:
                    HandleExternallyRemovedPrimaryLinkAsync(eventArgs.Link).Forget();
                    break;
            }
        }

        /// <summary>
        /// The new chain is built from the stored chain: ChangeParentAsync loads the new parent's
        /// own ancestors and appends the parent. For an editing object the previous parent link is
        /// removed under suppression, so only one primary link remains. For example, with current
        /// parent P1 linked by L1, an outside link L2 to P2 removes L1, makes L2 the parent link,
        /// and produces the chain formed by P2's ancestors followed by P2.
        /// </summary>
        private async Task HandleExternallyAddedPrimaryLinkAsync(ICoreLink link)
        {
            if (_originalParents == null)
            {
                await LoadOriginalParentsAsync();
            }

            var caption = GenerateCaptionFromExternallyChangedLink(link);

            var newParents = _originalParents.AsMutable();
            await newParents.ChangeParentAsync(link.TargetObjectType.Name, link.TargetGuid, caption);

            if (CoreDataObject.IsEditingObject && _parentLink != null)
            {
                _linkChangeListener.ExecuteSuppressed(() =>
                {
                    _linkHandler.RemoveLink(_parentLink);
                });
            }

            _parentLink = link;

            if (CoreDataObject.IsEditingObject)
            {
                UpdateDirtyParents(newParents.AsReadOnly());
            }
            else
            {
                UpdateOriginalParents(newParents.AsReadOnly());
            }
        }

        /// <summary>
        /// Handled only when the removed link equals the current parent link. RemoveParent on the
        /// first entry cuts the chain from index 0 to the end, so the whole chain is dropped: [A,
        /// B, C] becomes [].
        /// </summary>
        private async Task HandleExternallyRemovedPrimaryLinkAsync(ICoreLink link)
        {
            if (_originalParents == null)
            {
                await LoadOriginalParentsAsync();
            }

            if (_parentLink == null || !_parentLink.Equals(link))
            {
                // we're not affected
                return;
            }

            var newParents = _originalParents.AsMutable();

            if (newParents.Any())
            {
                newParents.RemoveParent(newParents.First());
            }

            _parentLink = null;

            if (CoreDataObject.IsEditingObject)
            {
                UpdateDirtyParents(newParents.AsReadOnly());
            }
            else
            {
                UpdateOriginalParents(newParents.AsReadOnly());
            }
        }

        /// <summary>
        /// Captions come from the wrapper this class creates, or from the backend for links that
        /// carry a target data object. The empty string otherwise returned makes
        /// CorePrimaryLinkParent fall back to the type's singular display name.
        /// </summary>
        private string GenerateCaptionFromExternallyChangedLink(ICoreLink link)
        {
            var primaryLink = link as CoreLinkWithParentCaption;
            if (primaryLink != null)
            {
                return primaryLink.Caption;
            }

            var coreLinkWithDataObjectSource = link as ICoreLinkWithDataObjectSource;
            if (coreLinkWithDataObjectSource != null)
            {
                return _backendLinkHandler.GeneratePrimaryLinkCaption(coreLinkWithDataObjectSource.TargetDataObject);
            }

            return string.Empty;
        }

        #endregion

        #endregion

        #region CoreLinkWithCaption

        /// <summary>
        /// Wraps a link together with the parent's caption. All ICoreLink members, Equals and
        /// GetHashCode forward to the wrapped link, so the caption plays no part in equality.
        /// </summary>
        internal sealed class CoreLinkWithParentCaption : ICoreLink, IEquatable<ICoreLink>
        {
            #region fields

            public ObjectType TargetObjectType => _wrappedLink.TargetObjectType;
            public GUID TargetGuid => _wrappedLink.TargetGuid;
            public ICoreLinkDefinition Definition => _wrappedLink.Definition;
            public string Caption { get; }

            private readonly ICoreLink _wrappedLink;

            #endregion

            public CoreLinkWithParentCaption(ICoreLink wrappedLink, string caption)
            {
                Caption = caption;
                _wrappedLink = wrappedLink;  
            }

            public Task<ICoreDataObject> GetTargetCoreDataObjectAsync()
            {
                return _wrappedLink.GetTargetCoreDataObjectAsync();
            }

            public bool TargetEquals(ICoreDataObject coreDataObject)
            {
                return _wrappedLink.TargetEquals(coreDataObject);
            }

            #region equality

            #region IEquatable<ICoreLink> implementation

            public bool Equals(ICoreLink other)
            {
                return _wrappedLink.Equals(other);
            }

            #endregion

            /// <summary>
            /// Accepts any ICoreLink, not only wrappers, and passes the comparison to the wrapped
            /// link.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as ICoreLink;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                return _wrappedLink.GetHashCode();
            }

            #endregion
        }

        #endregion
    }

    #endregion
}

/*
 * Exposes, as a context item, the parent of a dependent data object taken from a source. The
 * source is a reference set directly through InitializeDataObjectSource or, failing that, the
 * reference held by a named source context item resolved during dependency initialization. On load
 * it resolves the source, reads its Parent when the source is an IDependentCoreDataObject, and
 * stores that parent, a new reference to it and its GGUID; a failure clears all three. When the
 * source item can replace its data object, each replacement triggers a reload, and that
 * subscription is removed on unload.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class DependentParentDataObjectContextItem : ContextItem, IContextItemWithDataObject, IContextItemWithObjectType, IContextItem, IContextItemWithDataObjectSource, IContextItemWithDependency
    {
        /// <summary>
        /// Defaults to the primary item until Initialize replaces it with the named source from the
        /// definition.
        /// </summary>
        private ContextItemReference _sourceContextItemReference = ContextItemReference.Primary;
        private IContextItemWithDataObject _sourceContextItem;
        private CoreDataObjectReference _sourceCoreDataObjectReference;

        public DependentParentDataObjectContextItem() : base((IProgressTracker) null)
        {
        }

        public bool SourceValid => _sourceCoreDataObjectReference != null;

        public event EventHandler SourceReplaced;

        public ObjectType ObjectType => (Definition as DependentParentDataObjectContextItemDefinition)?.TargetObjectType;
        public GUID Gguid { get; private set; }
        public ICoreDataObject DataObject { get; private set; }
        public CoreDataObjectReference CoreDataObjectReference { get; private set; }

        /// <summary>
        /// Asks for the source item only while it is unresolved; once InitializeDependencies has
        /// stored it, no dependency is requested.
        /// </summary>
        public ContextItemReferences RequiredContextItemDependencies => _sourceContextItem == null ? ContextItemReferences.Single(_sourceContextItemReference) : ContextItemReferences.None;

        protected override void Initialize()
        {
            //
            // Call base initialization...
            //
            base.Initialize();

            //
            // ...and initialize source.
            //
            if (Definition is DependentParentDataObjectContextItemDefinition dependentParentDataObjectContextItemDefinition)
            {
                // Must run before InitializeDependencies, since that lookup uses this reference.
                _sourceContextItemReference = ContextItemReference.CreateNamed(dependentParentDataObjectContextItemDefinition.SourceContextItemName);
            }
        }

        public void InitializeDependencies(IContextItemDependencies dependencies)
        {
            //
            // Initialize source context item if required.
            //
            if (dependencies.TryGet(_sourceContextItemReference, out IContextItemWithDataObject sourceContextItem))
            {
                _sourceContextItem = sourceContextItem;
            }
        }

        public void InitializeDataObjectSource(CoreDataObjectReference coreDataObjectReference)
        {
            _sourceCoreDataObjectReference = coreDataObjectReference;
        }

        public Task<ICoreDataObject> GetSourceAsync()
        {
            if (_sourceCoreDataObjectReference == null)
            {
                return Task.FromResult<ICoreDataObject>(null);
            }

            return _sourceCoreDataObjectReference.GetAsync();
        }

        protected override async Task LoadInitialAsync()
        {
            // A reference given through InitializeDataObjectSource takes priority; the source
            // item's reference is used only when none was set.
            if ((_sourceCoreDataObjectReference == null) && (_sourceContextItem != null))
            {
                _sourceCoreDataObjectReference = _sourceContextItem.CoreDataObjectReference;
            }

            await LoadAsync();

            // Subscribed only after the first load completes, so replacements of the source before
            // this point are not observed.
            AttachToSourceReplacedEvent();
        }

        public override async Task LoadAsync()
        {
            await ReloadFromSourceAsync();
        }

        private async Task ReloadFromSourceAsync()
        {
            if (_sourceCoreDataObjectReference == null)
            {
                Reset();
            }
            else
            {
                try
                {
                    ICoreDataObject sourceCoreDataObject = await _sourceCoreDataObjectReference.GetAsync();

                    // A source that is not an IDependentCoreDataObject, or has no parent, yields a
                    // null DataObject, and the reference and GGUID below become null too.
                    DataObject = (sourceCoreDataObject as IDependentCoreDataObject)?.Parent;
                    CoreDataObjectReference = DataObject != null ? new CoreDataObjectReference(DataObject) : null;
                    // A parent that is not an ICoreXrmObject makes this cast throw, which the
                    // catch below turns into a reset.
                    Gguid = ((ICoreXrmObject) DataObject)?.GGUID;
                }
                catch
                {
                    Reset();
                }
            }

            // Raised after every reload, including resets, so listeners learn of the new state
            // even when it became empty.
            SourceReplaced?.Invoke(this, EventArgs.Empty);
        }

        private void Reset()
        {
            DataObject = null;
            CoreDataObjectReference = null;
            Gguid = null;
        }

        private void AttachToSourceReplacedEvent()
        {
            if (_sourceContextItem is IContextItemWithReplaceableDataObject source)
            {
                source.DataObjectReplaced += OnSourceDataObjectReplaced;
            }
        }

        private void DetachFromSourceReplacedEvent()
        {
            if (_sourceContextItem is IContextItemWithReplaceableDataObject source)
            {
                source.DataObjectReplaced -= OnSourceDataObjectReplaced;
            }
        }

        private void OnSourceDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
        {
            // Re-reads the reference from the source item, overriding any reference set through
            // InitializeDataObjectSource.
            _sourceCoreDataObjectReference = _sourceContextItem?.CoreDataObjectReference;

            // The reload is not awaited, so the handler returns before DataObject changes.
            ReloadFromSourceAsync().Forget();
        }

        public Task WaitLoadingAsync(bool waitForCacheRefresh)
        {
            // Returns an already completed task regardless of the flag.
            return Task.CompletedTask;
        }

        protected override void OnUnload()
        {
            // Detaching first means the source item no longer calls back into this unloaded item.
            DetachFromSourceReplacedEvent();

            base.OnUnload();
        }
    }
}

/*
 * Holds one data object for a context item, either as an instance given up front or as a reference
 * whose loader fetches it from the repository later. InitializeFromDataObject picks the dependent
 * or ordinary path, and each path sets DataObject, CoreDataObjectReference and whether a loading
 * task source exists. LoadAsync then resolves the reference once and completes that source, which
 * WaitLoadingAsync returns to callers. For partial ordinary objects, the repository's loading
 * callbacks complete a second source that marks the cache refresh. Saving applies only to editing,
 * non-dependent items, and CheckForChangesAsync asks a tracker token taken at load time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class DataObjectContextItem : ContextItem, IDataObjectContextItem, IDataLoadingStateChangeListener, IDataLoadingRefreshListener, IContextItemWithManualChangeDetection
    {
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Created only for partial, non-dependent objects and completed by OnLoadingFinished.
        /// While it is null, WaitLoadingAsync waits for the load alone.
        /// </summary>
        private TaskCompletionSource<bool> _cacheRefreshTaskSource;
        /// <summary>
        /// Null means the object was set directly and there is nothing to wait for. Otherwise it is
        /// completed in LoadAsync's finally block or cancelled by AbortLoading.
        /// </summary>
        private TaskCompletionSource<bool> _loadingTaskSource;
        /// <summary>
        /// Set only when the resolved object is non-null, so a null result lets a later LoadAsync
        /// try again.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Dependent items are refused by SaveAsync.
        /// </summary>
        private bool _isDependent;
        private VelreRa.Util.IVersionTrackerToken _changeTrackerToken;

        #region IDataObjectContextItem

        public ObjectType ObjectType { get; private set; }
        public GUID Gguid => CoreDataObjectReference?.Gguid;
        public bool Editing { get; private set; }
        public virtual ICoreDataObject DataObject { get; private set; }
        public CoreDataObjectReference CoreDataObjectReference { get; private set; }

        #endregion

        public DataObjectContextItem(
            IDataObjectRepository dataObjectRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IProgressTracker progressTracker = null
        ) : base(progressTracker)
        {
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // With any other definition type, ObjectType stays null, and InitializeFromDataObject
            // then adopts the type of the first object it receives.
            if (Definition is DataObjectContextItemDefinition def)
            {
                ObjectType = def.ObjectType;
            }
        }

        public void InitializeFromDataObject(ICoreDataObject coreDataObject, bool editingOverride = false)
        {
            if (coreDataObject == null)
            {
                return;
            }
            // An object of a different type than the one already set is ignored, and the item
            // keeps its previous state.
            if (ObjectType == null)
            {
                ObjectType = coreDataObject.ObjectType;
            }
            else if (!ObjectType.Equals(coreDataObject.ObjectType))
            {
                return;
            }
            // editingOverride can force editing mode for a non-editing object, which makes the
            // branches below clone it for editing.
            Editing = coreDataObject.IsEditingObject || editingOverride;
            // The dependent path is also taken when only the type definition names a parent type.
            // In that case the instance is not an IDependentCoreDataObject and gets refetched by a
            // loader.
            if (coreDataObject is IDependentCoreDataObject || coreDataObject.ObjectTypeDefinition.DependentParentType != null)
            {
                SetDependentCoreDataObjectReference(coreDataObject);
            }
            else
            {
                SetCoreDataObjectReference(coreDataObject);
            }
        }

        private void SetCoreDataObjectReference(ICoreDataObject coreDataObject)
        {
            _isDependent = false;

            // A partial object is shown at once as DataObject, while the reference gets a loader
            // for the full object. Because this item is passed as both listener types, the
            // repository's start, finish and unavailable callbacks come back here.
            if (coreDataObject.IsPartial)
            {
                DataObject = coreDataObject;
                _cacheRefreshTaskSource = new TaskCompletionSource<bool>();
                async Task<ICoreDataObject> Loader()
                {
                    var coreDataObject2 = await _dataObjectRepository.GetAsync(ObjectType, coreDataObject.GGUID, new DataLoadingOptions()
                        .WithTagAsRecentlyUsed(true)
                        .WithCachedLoading(!Editing)
                        .WithStateChangeListener(this)
                        .WithRefreshListener(this)
                    );
                    // Editing is read when the loader runs, not when it is built.
                    return Editing
                        ? _coreDataObjectFactory.CloneForEditing(coreDataObject2)
                        : coreDataObject2;
                }
                CoreDataObjectReference = CreateReferenceWithLoader(coreDataObject.GGUID, Loader);
            }
            else if (Editing && !coreDataObject.IsEditingObject)
            {
                var editingDataObject = _coreDataObjectFactory.CloneForEditing(coreDataObject);
                DataObject = editingDataObject;
                CoreDataObjectReference = CreateReferenceWithInstance(editingDataObject);
            }
            else
            {
                DataObject = coreDataObject;
                CoreDataObjectReference = CreateReferenceWithInstance(coreDataObject);
            }
        }

        private void SetDependentCoreDataObjectReference(ICoreDataObject coreDataObject)
        {
            _isDependent = true;

            var dependentCoreDataObject = coreDataObject as IDependentCoreDataObject;
            // Reaching this branch means only the definition marked the type as dependent. The
            // loader returns null when the fetched object is not dependent, and LoadAsync then
            // leaves _loaded false.
            if (dependentCoreDataObject == null)
            {
                DataObject = coreDataObject;
                async Task<ICoreDataObject> loader()
                {
                    var coreDataObject2 = await _dataObjectRepository.GetAsync(ObjectType, coreDataObject.GGUID);
                    // This assigns the local captured from the enclosing method, not a new
                    // variable.
                    dependentCoreDataObject = coreDataObject2 as IDependentCoreDataObject;
                    if (dependentCoreDataObject != null)
                    {
                        return Editing
                            ? _coreDataObjectFactory.CloneForEditing(dependentCoreDataObject)
                            : dependentCoreDataObject as ICoreDataObject;
                    }
                    return null;
                }
                CoreDataObjectReference = CreateReferenceWithLoader(coreDataObject.GGUID, loader);
            }
            else if (Editing && !dependentCoreDataObject.IsEditingObject)
            {
                var editingDependentCoreDataObject = _coreDataObjectFactory.CloneDependentForEditing(dependentCoreDataObject);
                DataObject = editingDependentCoreDataObject;
                CoreDataObjectReference = CreateReferenceWithInstance(editingDependentCoreDataObject);
            }
            else
            {
                DataObject = dependentCoreDataObject;
                CoreDataObjectReference = CreateReferenceWithInstance(dependentCoreDataObject);
            }
        }

        private CoreDataObjectReference CreateReferenceWithLoader(GUID gguid, Func<Task<ICoreDataObject>> loader)
        {
            _loadingTaskSource = new TaskCompletionSource<bool>();
            // The object type and id passed in by the reference are ignored, because the loader
            // already captured its own values.
            return new CoreDataObjectReference((objectType, ggui) => loader(), ObjectType, gguid);
        }

        private CoreDataObjectReference CreateReferenceWithInstance(ICoreDataObject coreDataObject)
        {
            // Clearing the source makes WaitLoadingAsync return an already completed task.
            _loadingTaskSource = null;
            return new CoreDataObjectReference(coreDataObject);
        }

        protected override async Task LoadInitialAsync()
        {
            await LoadAsync();
        }

        public override async Task LoadAsync()
        {
            // Returns early when initialization never received an object or a load already
            // succeeded.
            if (CoreDataObjectReference == null || _loaded)
            {
                return;
            }
            await ProgressTracker.ExecuteAsync(async () =>
            {
                try
                {
                    // The token is taken per object type name before the fetch, and
                    // CheckForChangesAsync later asks it for changes.
                    _changeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(ObjectType.Name);
                    DataObject = await CoreDataObjectReference.GetAsync();
                    _loaded = DataObject != null;
                }
                finally
                {
                    // Runs in finally, so waiters are released even when the fetch throws or
                    // returns null.
                    _loadingTaskSource?.TrySetResult(true);
                }
            });
        }

        public override async Task ReloadAsync()
        {
            // Returns without reloading while editing or before any object exists.
            if (DataObject == null || Editing)
            {
                return;
            }
            await ProgressTracker.ExecuteAsync(async () =>
            {
                await _dataObjectRepository.ReloadAsync(DataObject);
            });
        }

        public event ContextItemChangeDetectedEventHandler ChangeDetected;

        /// <summary>
        /// A record of this type saved since the load (as by an edit form) is reloaded in place.
        /// </summary>
        public async Task CheckForChangesAsync()
        {
            // Listeners see ChangeDetected before the reload runs, and ReloadAsync still skips
            // editing items.
            if (_changeTrackerToken != null && _changeTrackerToken.HasChanges(true))
            {
                ChangeDetected?.Invoke(this);
                await ReloadAsync();
            }
        }

        /// <summary>
        /// With an instance, the result is an already completed task. For a partial object with
        /// waitForCacheRefresh true, it waits for both sources until the cache refresh has
        /// finished, and after that for the loading source only.
        /// </summary>
        public Task WaitLoadingAsync(bool waitForCacheRefresh)
        {
            if (_loadingTaskSource == null)
            {
                return Task.FromResult(true);
            }
            if (!waitForCacheRefresh || _cacheRefreshTaskSource == null)
            {
                return _loadingTaskSource.Task;
            }
            if (_cacheRefreshTaskSource.Task.Status == TaskStatus.RanToCompletion)
            {
                return _loadingTaskSource.Task;
            }
            return Task.WhenAll(_loadingTaskSource.Task, _cacheRefreshTaskSource.Task);
        }

        public void OnLoadingStarted()
        {
            ProgressTracker.Start();
        }

        public void OnLoadingFinished()
        {
            // TrySetResult makes repeated finish callbacks harmless. Other items pass no listener
            // for this source, so it stays null for them.
            _cacheRefreshTaskSource?.TrySetResult(true);
            ProgressTracker.Finish();
        }

        public void OnDataObjectRefreshed(IDataObject refreshedDataObject)
        {
        }

        public void OnDataObjectNoLongerAvailable(ObjectTypeName objectTypeName, GUID gguid)
        {
            // Only reports an error through the base class, while DataObject keeps its current
            // value.
            TriggerBackgroundError(Strings.ErrorMessageDataCanNotBeLoaded);
        }

        public async Task<ICoreDataObject> SaveAsync()
        {
            // Returns null when there is no object, when not editing or when the item is
            // dependent. Otherwise it returns the repository's updated object without assigning it
            // to DataObject.
            if (DataObject == null || !Editing || _isDependent)
            {
                return null;
            }
            return await ProgressTracker.ExecuteAsync(async () =>
            {
                return await _dataObjectRepository.UpdateAsync(DataObject);
            });
        }

        public override void AbortLoading()
        {
            // Waiters see the cancellation. If the source already completed, nothing changes, and
            // a later TrySetResult from LoadAsync is ignored.
            _loadingTaskSource?.TrySetCanceled();
            _cancellationTokenSource.Cancel();
            // The cancelled source is replaced, so later operations start with an uncancelled one.
            _cancellationTokenSource = new CancellationTokenSource();
        }

    }
}

/*
 * Keeps a context item whose data object is derived from another, named source context item.
 * InitializeDependencies resolves that source, and each load then lets the subclass hooks set up
 * the source and build a reference, and fetches the object through the progress tracker.
 * Overlapping loads are counted so that WaitLoadingAsync callers get one task that completes when
 * the last load ends. Replacement events from the source trigger a full reload. The item raises
 * its own DataObjectReplaced only when the loaded instance differs by reference from the previous
 * one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    /// <summary>
    /// Subclasses supply the source name, object type, reference creation and change-listener
    /// registration; this base handles load sequencing and replacement notification.
    /// </summary>
    public abstract class SecondaryDataObjectContextItemBase : 
				ContextItem, 
				                IContextItemWithReplaceableDataObject, 
				IContextItemWithDependency, 
				IDataLoadingStateChangeListener, 
				IDataLoadingRefreshListener
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        
		
		/// <summary>
		/// Pending while any load runs and completed by the last one to finish; it is null while
		/// idle, so a new load creates a fresh one.
		/// </summary>
		private TaskCompletionSource<bool> _loadingTaskSource = new TaskCompletionSource<bool>();
		/// <summary>
		/// Number of LoadAsync calls currently in flight, changed only through Interlocked so that
		/// concurrent loads agree on which one finishes last.
		/// </summary>
		private int _activeLoads;
        protected IContextItemWithDataObject SourceContextItem { get; private set; }
        protected abstract string SourceContextItemName { get; }

        public abstract ObjectType ObjectType { get; }
        
        public GUID Gguid { get; private set; }

        public ICoreDataObject DataObject { get; private set; }

        public CoreDataObjectReference CoreDataObjectReference { get; private set; }
				
				
		
				
        /// <summary>
        /// Reports a single named dependency on SourceContextItemName until the source has been
        /// resolved, and none afterwards.
        /// </summary>
        public ContextItemReferences RequiredContextItemDependencies
        {
            get
            {
                if (SourceContextItem != null)
                    return ContextItemReferences.None;
        
                return ContextItemReferences.Single(ContextItemReference.CreateNamed(SourceContextItemName));
            }
        }
        
		public string DependentContextItemName => SourceContextItemName;
		
        protected abstract void InitializeSource();
        protected abstract Task<GUID> GetGuidAsync();
		protected abstract Task<CoreDataObjectReference> CreateCoreDataObjectReferenceAsync();
        protected abstract void RegisterChangeListener();
        protected abstract void UnregisterChangeListener();
		protected SecondaryDataObjectContextItemBase(            
			IProgressTracker progressTracker = null) : base(progressTracker)
        {
        }
     
		protected override async Task LoadInitialAsync()
        {
            await LoadAsync();
        }
		
		public override async Task LoadAsync()
        {
            await LoadAsync(true);
        }

        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<SecondaryDataObjectContextItemBase>();
        /// <summary>
        /// Example with two overlapping loads: the counter goes 1, 2; the first to finish brings it
        /// to 1 and leaves the task pending; the second brings it to 0, completes the task and
        /// clears it.
        /// </summary>
        private async Task LoadAsync(bool initializeSource)
        {
            // The source is nulled after the last running load, so a new load creates a fresh one for
            // WaitLoadingAsync callers to await.
            Interlocked.Increment(ref _activeLoads);
            if (_loadingTaskSource == null)
                _loadingTaskSource = new TaskCompletionSource<bool>();
            
            try
            {
                // Detaching before attaching means repeated loads never leave the event handler or
                // change listener registered twice.
                if (initializeSource)
                {
                    DetachFromSourceChanges();
                    InitializeSource();
                    AttachToSourceChanges();
                }
                
                await InitializeCoreDataObjectReference();
                
                if (CoreDataObjectReference != null)
                {
                    await LoadDataObjectAsync();
                }
                else
                {
                    DataObject = null;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading secondary data object.", e);
                DataObject = null;
            }
            finally
            {
                if (Interlocked.Decrement(ref _activeLoads) == 0)
                {
                    _loadingTaskSource?.TrySetResult(true);
                    _loadingTaskSource = null;
                }
            }
        }
        
        private async Task LoadDataObjectAsync()
        {
            // DataObject is assigned inside the tracker's ExecuteAsync, so the fetch runs under
            // the item's progress reporting.
            await ProgressTracker.ExecuteAsync(async () => { DataObject = await CoreDataObjectReference.GetAsync(); });
        }

        

        /// <summary>
        /// Returns the pending load task, or an already completed task when no load is running.
        /// </summary>
        public Task WaitLoadingAsync(bool waitForCacheRefresh)
		{
			return _loadingTaskSource?.Task ?? Task.FromResult(true);
		}


		public override async Task ReloadAsync()
        {
            await LoadAsync();
        }

        public event DataObjectReplacedEventHandler DataObjectReplaced;
             
        private void AttachToSourceChanges()
        {
            IContextItemWithReplaceableDataObject f = SourceContextItem as IContextItemWithReplaceableDataObject;
            if (f != null)
                f.DataObjectReplaced += SourceContextItemOnDataObjectReplaced;
            
            RegisterChangeListener();
        }
        
        private void DetachFromSourceChanges()
        {
            IContextItemWithReplaceableDataObject r = SourceContextItem as IContextItemWithReplaceableDataObject;
            if (r != null) 
                r.DataObjectReplaced -= SourceContextItemOnDataObjectReplaced;

            UnregisterChangeListener();
        }
        
        /// <summary>
        /// Fire-and-forget: the event handler does not wait for the reload to finish.
        /// </summary>
        private void SourceContextItemOnDataObjectReplaced(IContextItemWithDataObject contextitem, DataObjectReplacedEventArgs eventargs)
        {
            HandleSourceDataObjectChangedAsync().Forget();
        }

        /// <summary>
        /// Reloads with source re-initialization, then compares by reference so that loading an
        /// equal but new instance still counts as a replacement.
        /// </summary>
        protected internal async Task HandleSourceDataObjectChangedAsync()
        {
            ICoreDataObject old = DataObject;
            
            await LoadAsync(true);
            
            if (!object.ReferenceEquals(old, DataObject))
                DataObjectReplaced?.Invoke(this, new DataObjectReplacedEventArgs(old));
        }
        
        /// <summary>
        /// Reloads the reference and the object while keeping the current source wiring intact.
        /// </summary>
        protected internal async Task HandleDataObjectChangedAsync()
        {
            ICoreDataObject old = DataObject;
            
            await LoadAsync(false);
            
            if (!object.ReferenceEquals(old, DataObject))
                DataObjectReplaced?.Invoke(this, new DataObjectReplacedEventArgs(old));
        }
        
        /// <summary>
        /// When nothing is loaded, this returns early and raises no event; otherwise it clears the
        /// reference, object and Gguid before notifying with the old object.
        /// </summary>
        protected internal void HandleDataObjectRemoved()
        {
            if (DataObject == null)
                return;
            
            ICoreDataObject old = DataObject;
            
            CoreDataObjectReference = null;
            DataObject = null;
            Gguid = null;
            DataObjectReplaced?.Invoke(this, new DataObjectReplacedEventArgs(old));
        }

        private async Task InitializeCoreDataObjectReference()
        {
            // Gguid becomes null whenever the subclass returns no reference.
            CoreDataObjectReference = await CreateCoreDataObjectReferenceAsync();
            Gguid = CoreDataObjectReference?.Gguid;
        }
        
        /// <summary>
        /// Cancels the item's own token source.
        /// </summary>
        public override void AbortLoading()
        {
            _cancellationTokenSource.Cancel();
        }
        
        /// <summary>
        /// As a loading-state listener, these methods map external loading start and finish onto
        /// the progress tracker.
        /// </summary>
        public void OnLoadingStarted()
        {
            ProgressTracker.Start();
        }
        
        public void OnLoadingFinished()
        {
            ProgressTracker.Finish();
        }
        
        /// <summary>
        /// Source subscriptions are removed before the base unload runs.
        /// </summary>
        protected override void OnUnload()
        {
            DetachFromSourceChanges();

            base.OnUnload();
        }

        public void OnDataObjectRefreshed(LorleRix.DomainEntity.IDataObject refreshedDataObject)
        {
        }      
		
		public void OnDataObjectNoLongerAvailable(LorleRix.DomainEntity.ObjectTypeName objectTypeName, LorleRix.DomainEntity.GUID gguid)
		{
		}
				
		/// <summary>
		/// If the named source cannot be found, the error is logged and the source is left null, so
		/// RequiredContextItemDependencies keeps requesting it.
		/// </summary>
		public void InitializeDependencies(IContextItemDependencies dependencies)
		{
            if (!dependencies.TryGet(ContextItemReference.CreateNamed(SourceContextItemName), out IContextItemWithDataObject sci)) 
            {
                Logger.Error("Cannot find source context item " + SourceContextItemName + ".");
                SourceContextItem = null;
                return;
            }
            
            SourceContextItem = sci;
        }
    }
}

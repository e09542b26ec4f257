/*
 * Holds the dependent objects of one type that belong to a parent data object, loads them lazily
 * from the backend and tracks local edits. EnsureLoadedAsync loads once under a semaphore,
 * ReloadAsync replaces the list from the backend, and Reset empties it so that the next
 * EnsureLoadedAsync loads again. Add, Remove, RemoveAll and MarkDirtyObject change state only
 * while the parent is editing, the collection is loaded and the object has this collection's type.
 * Each successful change sets Dirty and raises CollectionChanged or ObjectUpdated. Sorted reads go
 * through the sorter registered for the object type.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    internal class CoreDependentObjects : ICoreDependentObjects
    {
        protected static readonly ILogger Logger = LogManager.Get<CoreDependentObjects>();

        private readonly List<IDependentCoreDataObject> _objects = new List<IDependentCoreDataObject>();
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICoreDependentObjectSorterRepository _coreDependentObjectSorterRepository;
        /// <summary>
        /// An initial count of 1 lets only one EnsureLoadedAsync caller check and load at a time.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _ensureLoadedSemaphore = new System.Threading.SemaphoreSlim(1);

        public ObjectType ObjectType { get; }

        public ICoreDataObject Parent { get; }

        public bool Loaded { get; private set; }

        public bool Editable => Parent.IsEditingObject;

        public bool Dirty { get; private set; }

        public event EventHandler CollectionChanged;
        public event EventHandler ObjectUpdated;

        public CoreDependentObjects(IBackend backend,
                                    ICoreDataObjectFactory coreDataObjectFactory,
                                    ICoreDependentObjectSorterRepository coreDependentObjectSorterRepository,
                                    ICoreDataObject parentCoreDataObject,
                                    ObjectType dependentObjectType)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _coreDependentObjectSorterRepository = coreDependentObjectSorterRepository;

            Parent = parentCoreDataObject;
            ObjectType = dependentObjectType;
        }

        public async Task EnsureLoadedAsync()
        {
            // A second concurrent caller waits here and then finds Loaded set, so the backend is
            // queried once. ReloadAsync itself is not guarded by the semaphore.
            await _ensureLoadedSemaphore.WaitAsync();

            try
            {
                if (Loaded)
                {
                    // return  as we are already loaded
                    return;
                }

                await ReloadAsync();
            }
            finally
            {
                _ensureLoadedSemaphore.Release();
            }
        }

        public async Task ReloadAsync()
        {
            // Captured before loading because Loaded is set to true below, and the event decision
            // must reflect the state before this reload.
            var loaded = Loaded;
            // If loading throws, nothing after this line runs, so the previous list, Loaded and
            // Dirty stay as they were.
            var dependentDataObjects = await LoadFromBackendAsync();
            // Each backend object is wrapped as a dependent of Parent with this collection's
            // ObjectType. The list is cleared and refilled, so local unsaved additions and
            // removals are discarded and Dirty is reset.
            SetInternal(dependentDataObjects.Select(dependentDataObject => _coreDataObjectFactory.CreateDependent(Parent, dependentDataObject, false, ObjectType)));
            Loaded = true;
            Dirty = false;

            /*
             * only trigger collection changed if it had been loaded before.
             * this is due to the known issue of android as ListView and RecyclerView do not accept changing data after having created the listview / recyclerview
             * in the beginning we will have to ignore this with android, hence the check above (if it is loaded before we need to create a new list view etc)
             * see discussion at https://stackoverflow.com/questions/34553213/android-recyclerview-does-not-call-onbindviewholder-on-a-refresh
             */
            if (loaded)
            {
                TriggerCollectionChanged();
            }
        }

        private async Task<IEnumerable<IDataObject>> LoadFromBackendAsync()
        {
            // A new parent is not queried at the backend at all.
            if (Parent.IsNew)
            {
                // no dependent objects for new parent
                return Enumerable.Empty<IDataObject>();
            }

            try
            {
                var dependentObjectList = await _backend.GetDependentDataObjects(Parent.ObjectTypeName, Parent.GGUID, ObjectType.Name);
                var loadedDependentDataObjects = dependentObjectList?.Objects;
                // A null list or null Objects is treated as an empty result, not an error.
                return loadedDependentDataObjects ?? Enumerable.Empty<IDataObject>();
            }
            catch (Exception ex)
            {
                // Load failures are logged and rethrown. The collection is then not marked loaded,
                // so later edits are refused until a load succeeds.
                Logger.Error($"Failed loading dependent data objects of type {ObjectType.Name} for " +
                             $"{Parent.ObjectTypeName} - {Parent.GGUID}",
                             ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the first load, Reset always raises CollectionChanged, and clearing Loaded makes
        /// the next EnsureLoadedAsync go back to the backend.
        /// </summary>
        public void Reset()
        {
            ClearInternal();
            Loaded = false;
            Dirty = false;
            TriggerCollectionChanged();
        }

        public IReadOnlyList<IDependentCoreDataObject> GetObjects(bool sorted = false)
        {
            // Unsorted requests and lists with fewer than two items return the internal list
            // itself, so callers see later changes to it.
            if (!sorted || _objects == null || _objects.Count < 2)
            {
                // do not order
                return _objects;
            }

            // The sorter is looked up by ObjectType on every call; when none is registered, the
            // pass-through default is used.
            return _coreDependentObjectSorterRepository.Get(ObjectType).Sort(_objects).ToReadOnlyListOrSelf();
        }

        public IDependentCoreDataObject Get(GUID gguid)
        {
            if (_objects == null)
            {
                throw DataUnavailableException.CreateForDataObject(ObjectType, gguid);
            }

            // An unknown GUID throws DataUnavailableException instead of returning null.
            return _objects.FirstOrDefault(coreDataObject => coreDataObject.GGUID == gguid) ??
                   throw DataUnavailableException.CreateForDataObject(ObjectType, gguid);
        }

        public void Add(IDependentCoreDataObject dependentCoreDataObject)
        {
            // Refused additions are silently ignored, and the caller gets no indication.
            if (!CanEditObject(dependentCoreDataObject))
            {
                return;
            }

            // No duplicate check is made, so adding an equivalent object twice keeps both entries.
            _objects.Add(dependentCoreDataObject);

            Dirty = true;

            // The object is notified after it is in the list and before listeners hear of the
            // change.
            dependentCoreDataObject.OnAddedToParent();

            TriggerCollectionChanged();
        }

        public bool Remove(IDependentCoreDataObject dependentCoreDataObject)
        {
            if (!CanEditObject(dependentCoreDataObject))
            {
                return false;
            }

            // Every entry equivalent to the argument is removed, as judged by the argument's
            // IsEquivalentTo. Finding none returns false and leaves Dirty untouched.
            if (_objects.RemoveAll(dependentCoreDataObject.IsEquivalentTo) == 0)
            {
                return false;
            }

            Dirty = true;
            TriggerCollectionChanged();

            return true;
        }

        public bool RemoveAll(IEnumerable<IDependentCoreDataObject> dependentCoreDataObjects)
        {
            var numRemovedObjects = 0;
            // The input is copied first, so passing this collection's own list from GetObjects
            // does not break enumeration during removal; a null argument removes nothing.
            foreach (var dependentCoreDataObject in dependentCoreDataObjects?.ToArray() ?? Array.Empty<IDependentCoreDataObject>())
            {
                // Each object is checked on its own, so objects of another type are skipped while
                // the rest are removed. For three inputs of which two match, two removals make the
                // call return true.
                if (CanEditObject(dependentCoreDataObject))
                {
                    numRemovedObjects += _objects.RemoveAll(dependentCoreDataObject.IsEquivalentTo);
                }
            }

            // One event is raised for the whole batch, and only if something was removed.
            if (numRemovedObjects == 0)
            {
                return false;
            }

            Dirty = true;
            TriggerCollectionChanged();
            return true;
        }

        public void MarkDirtyObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            // Only an object equivalent to one already in the list marks the collection dirty.
            // This raises ObjectUpdated, not CollectionChanged, since membership is unchanged.
            if (CanEditObject(dependentCoreDataObject) && _objects.Any(dependentCoreDataObject.IsEquivalentTo))
            {
                Dirty = true;
                TriggerObjectUpdated();
            }
        }

        private bool CanEditObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            // The type check uses ObjectType.Equals against this collection's type, so an object
            // of another dependent type is refused even while the parent is editing.
            return Editable && Loaded && dependentCoreDataObject != null && ObjectType.Equals(dependentCoreDataObject.ObjectType);
        }

        private void SetInternal(IEnumerable<IDependentCoreDataObject> dependentCoreDataObjects)
        {
            _objects.Clear();
            _objects.AddRange(dependentCoreDataObjects);
        }

        private void ClearInternal()
        {
            _objects.Clear();
        }

        private void TriggerCollectionChanged()
        {
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TriggerObjectUpdated()
        {
            ObjectUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}

/*
 * Builds a sorted tree of position items from a dependent-object collection and rebuilds it
 * whenever that collection changes. InitializeAsync runs the first build and then subscribes to
 * collection changes. Each build reloads the objects and moves per-position subscriptions to the
 * new object list. It then creates items through the subclass, sorts them with the subclass
 * comparer, attaches children to groups by GUID and keeps items without a group GUID as roots.
 * Remove deletes an item with its whole subtree, Flatten lists the tree depth-first, and Dispose
 * drops the roots and every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public abstract class PositionTree : IPositionTree
    {
        /// <summary>
        /// Holds exactly the objects that received position handlers, so unregistering walks the
        /// same objects that were registered.
        /// </summary>
        private readonly List<IDependentCoreDataObject> _positionCoreDataObjects = new List<IDependentCoreDataObject>();
        private readonly List<PositionTreeItem> _rootItems = new List<PositionTreeItem>();
        /// <summary>
        /// Wraps the subclass's CompareItems so LINQ ordering can use it.
        /// </summary>
        private readonly IComparer<IPositionTreeItem> _itemComparer;

        /// <summary>
        /// Set in finally, so TreeUpdated is raised by later rebuilds even if the first build
        /// threw.
        /// </summary>
        private bool _initialized;

        public event EventHandler TreeUpdated;

        protected IReadOnlyList<IDependentCoreDataObject> PositionCoreDataObjects => _positionCoreDataObjects;

        // This contains all position items of the first level (not groups items).
        public IReadOnlyList<IPositionTreeItem> RootItems => _rootItems;

        protected ICoreDependentObjects DependentObjects { get; }

        protected PositionTree(ICoreDependentObjects dependentObjects)
        {
            DependentObjects = dependentObjects;

            _itemComparer = Comparer<IPositionTreeItem>.Create(CompareItems);
        }

        public async Task InitializeAsync()
        {
            try
            {
                await BuildTreeAsync();

                RegisterToCollectionChanges();
            }
            finally
            {
                _initialized = true;
            }
        }

        protected virtual async Task BuildTreeAsync()
        {
            await DependentObjects.EnsureLoadedAsync();

            // Handlers are removed before the list is cleared, because afterwards the old objects
            // can no longer be reached to detach them.
            UnregisterFromPositionChanges();

            _positionCoreDataObjects.Clear();
            _positionCoreDataObjects.AddRange(DependentObjects.GetObjects(false));

            RegisterToPositionChanges();

            // Sorting happens before children are attached, so each group receives its children in
            // comparer order.
            var treeItems = _positionCoreDataObjects
                .Select(dependentObject => CreateTreeItem(dependentObject, _positionCoreDataObjects))
                .OrderBy(item => (IPositionTreeItem) item, _itemComparer)
                .ToList();

            // An item whose group GUID matches no object in the list is neither a root nor a
            // child, so it is absent from the tree.
            AddChildrenToGroups(treeItems);

            _rootItems.Clear();
            // Top-level groups are roots as well, since only the group GUID decides.
            _rootItems.AddRange(treeItems.Where(treeItem => treeItem.GroupGuid == null));

            foreach (var item in _rootItems)
            {
                // Levels are assigned here only for roots, starting at zero.
                item.SetLevel(0);
            }

            // The first build inside InitializeAsync raises no event because the flag is still
            // false.
            if (_initialized)
            {
                TreeUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        // Adds Children to Groups
        private void AddChildrenToGroups(List<PositionTreeItem> treeItems)
        {
            // Any item with a GGUID is a possible parent, not only groups; items with a null GGUID
            // cannot receive children.
            var groupsDict = treeItems
                .Where(groupItem => groupItem.DependentCoreDataObject.GGUID != null)
                .ToDictionarySafe(groupItem => groupItem.DependentCoreDataObject.GGUID);

            foreach (var treeItem in treeItems)
            {
                if (treeItem.GroupGuid != null && groupsDict.TryGetValue(treeItem.GroupGuid, out var group))
                {
                    group.AddChild(treeItem);
                }
            }
        }

        public void Add(IDependentCoreDataObject dependentCoreDataObject)
        {
            // The tree is not touched directly; the collection's change event triggers the
            // rebuild.
            DependentObjects.Add(dependentCoreDataObject);
        }

        public void Remove(IDependentCoreDataObject dependentCoreDataObject)
        {
            var item = FindItem(dependentCoreDataObject);
            // An object not found in the tree is ignored and nothing is removed.
            if (item == null)
            {
                return;
            }

            // Includes the item and all its descendants, so removing a group also removes its
            // children.
            var positionsToRemove = CollectPositionsToRemove(item);

            DependentObjects.RemoveAll(positionsToRemove);
        }

        private IPositionTreeItem FindItem(IDependentCoreDataObject dependentCoreDataObject)
        {
            // Matches by equivalence, not by reference, so a different instance of the same object
            // is found.
            return FindItem(item => item.DependentCoreDataObject.IsEquivalentTo(dependentCoreDataObject));
        }

        private IEnumerable<IDependentCoreDataObject> CollectPositionsToRemove(IPositionTreeItem item)
        {
            // Pre-order: group G with child A that has child B yields G, A, B.
            return item.DependentCoreDataObject.Yield().Concat(item.Children.SelectMany(CollectPositionsToRemove));
        }

        protected IPositionTreeItem FindItem(Func<IPositionTreeItem, bool> matchFunc)
        {
            // Depth-first search returning the first match in pre-order, or null; an item's
            // children are searched only when the item itself does not match.
            return FindInItems(RootItems);

            IPositionTreeItem FindInItems(IReadOnlyList<IPositionTreeItem> items)
            {
                foreach (var item in items)
                {
                    if (matchFunc(item))
                    {
                        return item;
                    }
                    else if (item.Children.Any())
                    {
                        var foundItem = FindInItems(item.Children);
                        if (foundItem != null)
                        {
                            return foundItem;
                        }
                    }
                }

                return null;
            }
        }

        protected abstract PositionTreeItem CreateTreeItem(IDependentCoreDataObject dependentCoreDataObject, IReadOnlyList<IDependentCoreDataObject> allDependentObjects);

        public IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(Func<IPositionTreeItem, TTargetGroupType> groupCreatorFunc, Func<IPositionTreeItem, TTargetLeafType> leafCreatorFunc)
            where TTargetGroupType : TTargetBaseItemType
            where TTargetLeafType : TTargetBaseItemType
        {
            return Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(RootItems, groupCreatorFunc, leafCreatorFunc);
        }

        private IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(IEnumerable<IPositionTreeItem> items, Func<IPositionTreeItem, TTargetGroupType> groupCreatorFunc, Func<IPositionTreeItem, TTargetLeafType> leafCreatorFunc)
            where TTargetGroupType : TTargetBaseItemType
            where TTargetLeafType : TTargetBaseItemType
        {
            var result = new List<TTargetBaseItemType>();

            foreach (var item in items)
            {
                TTargetBaseItemType groupOrItem;
                if (item.IsGroup)
                {
                    groupOrItem = groupCreatorFunc(item);
                }
                else
                {
                    groupOrItem = leafCreatorFunc(item);
                }

                result.Add(groupOrItem);

                // Groups are always descended into, even when empty; a leaf with children is
                // descended into as well. G with leaf A gives [group(G), leaf(A)].
                if (item.IsGroup || item.Children.Any())
                {
                    var subItems = Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(item.Children, groupCreatorFunc, leafCreatorFunc);
                    result.AddRange(subItems);
                }
            }

            return result;
        }

        private void RegisterToCollectionChanges()
        {
            DependentObjects.CollectionChanged += OnCollectionChanged;
        }

        private void UnregisterFromCollectionChanges()
        {
            DependentObjects.CollectionChanged -= OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, EventArgs eventArgs)
        {
            // The rebuild is started without awaiting, so the handler returns before the tree is
            // updated; subclass overrides of BuildTreeAsync run too.
            BuildTreeAsync().Forget();
        }

        protected abstract int CompareItems(IPositionTreeItem leftItem, IPositionTreeItem rightItem);

        protected abstract void RegisterToPositionChanges(IDependentCoreDataObject positionCoreDataObject);

        protected abstract void UnregisterFromPositionChanges(IDependentCoreDataObject positionCoreDataObject);

        private void RegisterToPositionChanges()
        {
            foreach (var coreDataObject in _positionCoreDataObjects)
            {
                RegisterToPositionChanges(coreDataObject);
            }
        }

        private void UnregisterFromPositionChanges()
        {
            foreach (var coreDataObject in _positionCoreDataObjects)
            {
                UnregisterFromPositionChanges(coreDataObject);
            }
        }

        /// <summary>
        /// Roots are cleared first, but the object list is kept so position handlers can still be
        /// detached from it.
        /// </summary>
        public virtual void Dispose()
        {
            _rootItems.Clear();

            UnregisterFromPositionChanges();
            UnregisterFromCollectionChanges();
        }

    }
}

/*
 * Builds a tree of tree items from a dependent-object collection and rebuilds it whenever that
 * collection reports a change. InitializeAsync does the first build and only then subscribes to
 * the collection's Changed event. Each later change starts a rebuild without awaiting it, and
 * TreeUpdated is raised when that rebuild finishes. A build wraps every object in a tree item,
 * sorts the items, links each child to the group whose GGUID matches its GroupGuid, and assigns
 * depth levels. Callers read the result through Flatten, which lists the tree in depth-first
 * order. Removal deletes an item and its descendants from the collection, then forces a single
 * rebuild.
 */
using System;
using VelreRa.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using D = LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public abstract class HierarchicalDependentObjectTree<TTreeItemType>:IHierarchicalDependentObjectTree<TTreeItemType> where TTreeItemType:HierarchicalDependentObjectTreeItem
    {
        /// <summary>
        /// Built once from the abstract CompareItems. All items are sorted with it before grouping,
        /// so both RootItems and every Children list keep this order.
        /// </summary>
        private readonly IComparer<TTreeItemType> _itemComparer;

        /// <summary>
        /// Replaced with a new list on every rebuild, never edited in place. It holds only items
        /// whose GroupGuid is null; all deeper items are reached through Children.
        /// </summary>
        internal List<HierarchicalDependentObjectTreeItem> RootItems;

        protected HierarchicalDependentObjectTree(ICoreDependentObjects dependentObjects)
        {
            RootItems = new List<HierarchicalDependentObjectTreeItem>();
            DependentObjects = dependentObjects;
            _itemComparer = Comparer<TTreeItemType>.Create(CompareItems);
        }

        protected abstract int CompareItems(TTreeItemType leftItem, TTreeItemType rightItem);

        protected ICoreDependentObjects DependentObjects { get; }

        public event EventHandler TreeUpdated;

        /// <summary>
        /// The first build completes before the subscription is made, so Changed events raised
        /// during the initial load do not start a second, overlapping build.
        /// </summary>
        public async Task InitializeAsync()
        {
            await BuildTreeAsync();
            RegisterToDependentCollectionChanges();
        }

        private void RegisterToDependentCollectionChanges()
        {
            DependentObjects.Changed += DependentObjectsChanged;
        }

        private void UnregisterFromDependentCollectionChanges()
        {
            DependentObjects.Changed -= DependentObjectsChanged;
        }

        /// <summary>
        /// The rebuild is started and not awaited, so this handler returns before RootItems has
        /// been replaced.
        /// </summary>
        private void DependentObjectsChanged(object sender, EventArgs eventArgs)
        {
            HandleDependentObjectsChangedAsync().Forget();
        }

        private async Task HandleDependentObjectsChangedAsync()
        {
            await BuildTreeAsync();
            // Raised only after the rebuild has finished, so subscribers that read RootItems or
            // call Flatten see the new tree.
            TreeUpdated?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            RootItems.Clear();
            UnregisterFromDependentCollectionChanges();
        }

        /// <summary>
        /// A full rebuild: every tree item is created anew from the current objects, so Level and
        /// Children values from the previous tree are not carried over.
        /// </summary>
        protected virtual async Task BuildTreeAsync()
        {
            await DependentObjects.EnsureLoadedAsync();

            List<HierarchicalDependentObjectTreeItem> treeItems = DependentObjects.Objects
                .Select(CreateTreeItem)
                .OrderBy(item => item, _itemComparer)
                .Select(item => (HierarchicalDependentObjectTreeItem) item)
                .ToList();

            // Sorting happens before this step, so children are added to their group's Children in
            // comparer order.
            AddChildrenToGroups(treeItems);

            // An item whose GroupGuid is set but matches no loaded GGUID is neither a root nor
            // attached to a parent, so it does not appear in the tree.
            RootItems = treeItems
                .Where(treeItem => treeItem.GroupGuid == null)
                .ToList();

            SetGroupLevel(RootItems, 0);
        }

        /// <summary>
        /// The default needs TTreeItemType to have a constructor that takes one
        /// IDependentCoreDataObject. Override this method to create items another way.
        /// </summary>
        protected virtual TTreeItemType CreateTreeItem(IDependentCoreDataObject dependentCoreDataObject)
        {
            return (TTreeItemType) Activator.CreateInstance(typeof(TTreeItemType), dependentCoreDataObject);
        }

        protected virtual void AddChildrenToGroups(List<HierarchicalDependentObjectTreeItem> treeItems)
        {
            // Only items with a GGUID can act as parents. Lookups below match a child's GroupGuid
            // against these keys.
            IDictionary<string, HierarchicalDependentObjectTreeItem> groupGuidToGroupItemDictionary = treeItems
                .Where(groupItem => groupItem.GGUID != null)
                .ToDictionarySafe(groupItem => groupItem.GGUID);

            foreach (HierarchicalDependentObjectTreeItem treeItem in treeItems)
            {
                // An item is attached only when its GroupGuid finds a parent here. Root items
                // (null GroupGuid) and unmatched items are skipped.
                if (treeItem.GroupGuid != null &&
                    groupGuidToGroupItemDictionary.TryGetValue(treeItem.GroupGuid, out var parentGroupItem))
                {
                    parentGroupItem.Children.Add(treeItem);
                }
            }
        }

        /// <summary>
        /// Called with level 0 on the roots. For example, root group G gets 0, its child C gets 1
        /// and C's child gets 2. The method also descends into non-group items that have children.
        /// </summary>
        private static void SetGroupLevel(List<HierarchicalDependentObjectTreeItem> treeItems, int level)
        {
            foreach (var item in treeItems)
            {
                item.Level = level;

                if (item.IsGroup || item.Children.Any())
                {
                    SetGroupLevel(item.Children, item.Level + 1);
                }
            }
        }

        public void AddDependentObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            DependentObjects.Add(dependentCoreDataObject);
        }

        /// <summary>
        /// Does nothing when no item in the current tree matches. Removing a group also removes
        /// every descendant, and the tree is then rebuilt once.
        /// </summary>
        public void RemoveDependentObject(IDependentCoreDataObject dependentCoreDataObject)
        {
            HierarchicalDependentObjectTreeItem treeItem = FindTreeItem(dependentCoreDataObject);
            if (treeItem == null)
            {
                return;
            }

            // Unsubscribing keeps any Changed events raised by the Remove calls below from each
            // starting their own rebuild.
            UnregisterFromDependentCollectionChanges();
            try
            {
                RemoveItemWithChildren(treeItem);

                // Calls the handler directly, so exactly one rebuild starts and TreeUpdated is
                // raised once that rebuild finishes.
                DependentObjectsChanged(null, 
                    new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                        System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
            finally
            {
                // Runs even if a removal throws, so the tree stays subscribed to later changes.
                RegisterToDependentCollectionChanges();
            }
        }

        private HierarchicalDependentObjectTreeItem FindTreeItem(IDependentCoreDataObject dependentCoreDataObject)
        {
            return FindTreeItem(RootItems, dependentCoreDataObject);
        }

        /// <summary>
        /// Depth-first search that checks each item before its children and returns the first item
        /// whose object IsEquivalentTo the argument, or null.
        /// </summary>
        private HierarchicalDependentObjectTreeItem FindTreeItem(IList<HierarchicalDependentObjectTreeItem> treeItems, IDependentCoreDataObject dependentCoreDataObject)
        {
            foreach (var treeItem in treeItems)
            {
                if (treeItem.DependentCoreDataObject.IsEquivalentTo(dependentCoreDataObject))
                {
                    return treeItem;
                }

                HierarchicalDependentObjectTreeItem child = FindTreeItem(treeItem.Children, dependentCoreDataObject);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Post-order: descendants are removed from DependentObjects before their parent. Children
        /// is only iterated here, never modified.
        /// </summary>
        private void RemoveItemWithChildren(HierarchicalDependentObjectTreeItem treeItem)
        {
            foreach (HierarchicalDependentObjectTreeItem child in treeItem.Children)
            {
                RemoveItemWithChildren(child);
            }
            RemoveDependentObjectByTreeItem(treeItem);
        }

        private void RemoveDependentObjectByTreeItem(HierarchicalDependentObjectTreeItem treeItem)
        {
            DependentObjects.Remove(treeItem.DependentCoreDataObject);
        }

        public IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(Func<TTreeItemType, TTargetGroupType> groupCreatorFunc, Func<TTreeItemType, TTargetLeafType> leafCreatorFunc)
            where TTargetGroupType : TTargetBaseItemType
            where TTargetLeafType : TTargetBaseItemType
        {
            return Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(RootItems, groupCreatorFunc, leafCreatorFunc);
        }

        /// <summary>
        /// Builds a complete list in pre-order. With roots [group G with children A and B, leaf L],
        /// the result is group(G), leaf(A), leaf(B), leaf(L). IsGroup decides which factory is used
        /// for each item.
        /// </summary>
        private IEnumerable<TTargetBaseItemType> Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>
            (IEnumerable<HierarchicalDependentObjectTreeItem> items, Func<TTreeItemType, TTargetGroupType> groupCreatorFunc,
                Func<TTreeItemType, TTargetLeafType> leafCreatorFunc)
            where TTargetGroupType : TTargetBaseItemType
            where TTargetLeafType : TTargetBaseItemType
        {
            List<TTargetBaseItemType> treeItemList = new List<TTargetBaseItemType>();
            foreach (var item in items)
            {
                TTargetBaseItemType treeItem;
                if (item.IsGroup)
                {
                    // The cast holds for items produced by CreateTreeItem, which returns
                    // TTreeItemType.
                    treeItem = groupCreatorFunc((TTreeItemType)item);
                }
                else
                {
                    treeItem = leafCreatorFunc((TTreeItemType)item);
                }
                treeItemList.Add(treeItem);

                if (item.IsGroup || item.Children.Any())
                {
                    IEnumerable<TTargetBaseItemType> childItems = Flatten<TTargetBaseItemType, TTargetGroupType, TTargetLeafType>(item.Children, groupCreatorFunc, leafCreatorFunc);
                    treeItemList.AddRange(childItems);
                }
            }
            return treeItemList;
        }
    }
}

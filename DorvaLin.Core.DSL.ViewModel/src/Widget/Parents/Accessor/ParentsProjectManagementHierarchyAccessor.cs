/*
 * Turns a core hierarchy's parents into an ordered list of display items for a parents widget, and
 * lets the widget replace or remove parents when editing. Create accepts only hierarchies whose
 * distinct parent type names form an unbroken run of Address, Project, Task in that order.
 * LoadAsync reads the parents (and a mutable form when editing) and rebuilds the items. Edits
 * change the mutable parents, write them back through the event listener and rebuild.
 * ParentsChanged events from the hierarchy refresh the state and are passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util.Event;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public class ParentsProjectManagementHierarchyAccessor : IParentsHierarchyAccessor
    {
        /// <summary>
        /// Order matters: CalculateHierarchyOffset looks for the hierarchy's type names as a
        /// contiguous slice of this sequence.
        /// </summary>
        private static readonly ObjectTypeName[] SupportedObjectTypeNames =
            {
                ObjectTypeNames.Address,
                ObjectTypeNames.Project,
                ObjectTypeNames.Task,
            };

        private readonly ICoreHierarchy _hierarchy;
        private ParentsHierarchyItem[] _displayedItems;
        private readonly ObjectTypeName[] _hierarchyObjectTypeNames;
        private readonly bool _editing;
        private SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs> _parentsChangeListener;
        private readonly ParentSearchGetQueryDelegate _getSearchQueryDelegate;
        private ICoreHierarchicalParents _parents;
        private ICoreMutableHierarchicalParents _mutableParents;

        public static ParentsProjectManagementHierarchyAccessor Create(ICoreHierarchy hierarchy, bool editing, ParentSearchGetQueryDelegate getSearchQueryDelegate)
        {
            // Distinct keeps the first occurrence of each name in definition order, so the array
            // follows the hierarchy's own parent order.
            var hierarchyObjectTypeNames = hierarchy.Definition.Parents
                .Select(parentDefinition => parentDefinition.ObjectType.Name)
                .Distinct()
                .ToArray();
            // A hierarchy without parent definitions gets no accessor, and callers receive null.
            if (!hierarchyObjectTypeNames.Any())
            {
                return null;
            }

            // Only the null check uses the offset; its value is discarded.
            var hierarchyOffset = CalculateHierarchyOffset(hierarchyObjectTypeNames);
            if (hierarchyOffset == null)
            {
                return null;
            }

            return new ParentsProjectManagementHierarchyAccessor(hierarchy, hierarchyObjectTypeNames, editing, getSearchQueryDelegate);
        }

        /// <summary>
        /// Examples: [Project, Task] gives 1, [Address] gives 0, while [Address, Task] (gap) and
        /// [Task, Project] (wrong order) give null, as does any array longer than three.
        /// </summary>
        private static int? CalculateHierarchyOffset(ObjectTypeName[] hierarchyObjectTypeNames)
        {
            if (hierarchyObjectTypeNames.Length > SupportedObjectTypeNames.Length)
            {
                return null;
            }

            // For two names the loop tries offsets 0 and 1; for three, only 0.
            for (var offset = 0; offset <= SupportedObjectTypeNames.Length - hierarchyObjectTypeNames.Length; offset++)
            {
                if (SupportedObjectTypeNames.Skip(offset).Take(hierarchyObjectTypeNames.Length).SequenceEqual(hierarchyObjectTypeNames))
                {
                    return offset;
                }
            }

            return null;
        }

        private ParentsProjectManagementHierarchyAccessor(
            ICoreHierarchy hierarchy,
            ObjectTypeName[] hierarchyObjectTypeNames,
            bool editing,
            ParentSearchGetQueryDelegate getSearchQueryDelegate)
        {
            _hierarchy = hierarchy;
            _hierarchyObjectTypeNames = hierarchyObjectTypeNames;
            _editing = editing;
            _getSearchQueryDelegate = getSearchQueryDelegate;
            // Subscribing here means events arriving before LoadAsync already update the accessor
            // through OnParentsChanged.
            _parentsChangeListener = new SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs>(
                _hierarchy,
                nameof(ICoreHierarchy.ParentsChanged),
                OnParentsChanged);
        }

        /// <summary>
        /// False before loading, and empty placeholder items created in editing mode do not count.
        /// </summary>
        public bool HasParents => _displayedItems?.Any(item => item.Parent != null) == true;

        public async Task LoadAsync()
        {
            // The listener is null only after Unload, so loading again restores the subscription.
            if (_parentsChangeListener == null)
            {
                _parentsChangeListener = new SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs>(
                    _hierarchy,
                    nameof(ICoreHierarchy.ParentsChanged),
                    OnParentsChanged);
            }

            _parents = await _hierarchy.GetParentsAsync();
            // _mutableParents is set only in editing mode, which is also the only mode in which
            // GetParents and the edit methods read it.
            if (_editing)
            {
                _mutableParents = _parents.AsMutable();
            }

            UpdateDisplayedItems();
        }

        public event CoreHierarchicalParentsChangedEventHandler ParentsChanged;

        public IReadOnlyList<ParentsHierarchyItem> GetDisplayedItems()
        {
            // Returns an empty array until the first load.
            return _displayedItems ?? new ParentsHierarchyItem[0];
        }

        private void UpdateDisplayedItems()
        {
            var displayedParentDefinitions = CalculateDefinitionsToDisplay();
            _displayedItems = CreateItemsToDisplay(displayedParentDefinitions).ToArray();
        }

        private IEnumerable<ICoreHierarchicalParentDefinition> CalculateDefinitionsToDisplay()
        {
            // Each type name yields one definition: the one used by the last existing parent of
            // that type, or else the last definition declared for that type.
            foreach (var parentObjectTypeName in _hierarchyObjectTypeNames)
            {
                // GetParents is called per iteration, and the sequence is consumed by ToArray in
                // UpdateDisplayedItems, so the current parents are read.
                var parent = GetParents().LastOrDefault(IsMatchingParent);
                if (parent != null)
                {
                    yield return parent.Definition;
                }
                else
                {
                    yield return _hierarchy.Definition.Parents.LastOrDefault(IsMatchingParentDefinition);
                }

                #region Inner Functions

                bool IsMatchingParent(ICoreHierarchicalParent parent)
                {
                    return parent.ObjectType.Name.Equals(parentObjectTypeName);
                }

                bool IsMatchingParentDefinition(ICoreHierarchicalParentDefinition parentDefinition)
                {
                    return parentDefinition.ObjectType.Name.Equals(parentObjectTypeName);
                }

                #endregion
            }
        }

        public IEnumerable<ParentsHierarchyItem> CreateItemsToDisplay(IEnumerable<ICoreHierarchicalParentDefinition> displayedParentDefinitions)
        {
            // In editing mode every definition yields exactly one item, a filled or empty one; in
            // read-only mode levels without a parent are left out, so fewer items can be shown.
            foreach (var parentDefinition in displayedParentDefinitions)
            {
                var parent = GetParents().FirstOrDefault(IsMatchingParent);
                if (parent != null)
                {
                    yield return ParentsHierarchyItem.CreateExistingItem(parent);
                }
                else if (_editing)
                {
                    yield return ParentsHierarchyItem.CreateEmptyItem(parentDefinition);
                }

                #region Inner Functions

                bool IsMatchingParent(ICoreHierarchicalParent parent)
                {
                    // Matches on the definition object itself, not on the type name.
                    return parent.Definition == parentDefinition;
                }

                #endregion
            }
        }

        /// <summary>
        /// The cast gives both branches one type; before LoadAsync both fields are null and an
        /// empty sequence is used.
        /// </summary>
        private IEnumerable<ICoreHierarchicalParent> GetParents() => (_editing ? (IEnumerable<ICoreHierarchicalParent>) _mutableParents : _parents) ?? Enumerable.Empty<ICoreHierarchicalParent>();

        public ParentSearchDescription GetParentSearchDescription(ParentsHierarchyItem hierarchyItem)
        {
            // The nearest filled ancestor narrows the search; with none, or without a link query
            // description, the search is unrestricted and the ancestor fields stay null.
            var displayedParent = GetDisplayedParentOfHierarchyItem(hierarchyItem);
            var searchQuery = _getSearchQueryDelegate?.Invoke(hierarchyItem.ParentDefinition);
            if (displayedParent != null)
            {
                var parentLinkDescription = _hierarchy.GetParentLinkQueryDescription(hierarchyItem.ParentDefinition, displayedParent);
                if (parentLinkDescription != null)
                {
                    return new ParentSearchDescription(hierarchyItem.ParentDefinition.ObjectType, displayedParent.ObjectType, displayedParent.Guid, parentLinkDescription, searchQuery);
                }
            }

            return new ParentSearchDescription(hierarchyItem.ParentDefinition.ObjectType, null, null, null, searchQuery);
        }

        private ICoreHierarchicalParent GetDisplayedParentOfHierarchyItem(ParentsHierarchyItem hierarchyItem)
        {
            var parentIsSubParent = false;
            // Walks from the last item backwards: once the item's own definition is passed, the
            // first earlier item with a parent is returned. Example: [Address A1, Project empty,
            // Task] for Task returns A1. Requires a prior load, as _displayedItems is read
            // directly.
            for (var index = _displayedItems.Length - 1; index >= 0; index--)
            {
                if (_displayedItems[index].ParentDefinition == hierarchyItem.ParentDefinition)
                {
                    parentIsSubParent = true;
                }
                else if (parentIsSubParent && _displayedItems[index].Parent != null)
                {
                    return _displayedItems[index].Parent;
                }
            }

            return null;
        }

        public async Task SetParentAsync(ParentsHierarchyItem hierarchyItem, ICoreDataObject parentCoreDataObject)
        {
            // Read-only accessors ignore the call; only the data object decides which parent
            // changes.
            if (_editing)
            {
                await _mutableParents.ChangeParentAsync(parentCoreDataObject);
                await ApplyChangesAsync();
            }
        }

        public async Task RemoveParentAsync(ParentsHierarchyItem hierarchyItem)
        {
            if (_editing && hierarchyItem.Parent != null)
            {
                // Picks the first mutable parent of the same object type as the item's parent.
                var mutableParent = _mutableParents.FirstOrDefault(mutableParentTmp => mutableParentTmp.ObjectType.Equals(hierarchyItem.Parent.ObjectType));
                if (mutableParent != null)
                {
                    _mutableParents.RemoveParent(mutableParent);
                    await ApplyChangesAsync();
                }
            }
        }

        private async Task ApplyChangesAsync()
        {
            // The write runs through the listener's ExecuteSuppressedAsync, and the display is
            // then rebuilt here from _mutableParents rather than from an event.
            await _parentsChangeListener.ExecuteSuppressedAsync(async () => await _hierarchy.SetParentsAsync(_mutableParents));
            UpdateDisplayedItems();
        }

        private void OnParentsChanged(ICoreHierarchy hierarchy, CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            // The event's NewParents replace the current state, and editing mode gets a fresh
            // mutable form from them.
            _parents = eventArgs.NewParents;
            if (_editing)
            {
                _mutableParents = _parents.AsMutable();
            }

            UpdateDisplayedItems();
            // Raised after the rebuild, so subscribers reading GetDisplayedItems see the new
            // items.
            ParentsChanged?.Invoke(hierarchy, eventArgs);
        }

        /// <summary>
        /// After this, changes from the hierarchy no longer update this accessor until LoadAsync runs again.
        /// </summary>
        public void Unload()
        {
            // The null-conditional makes a second Unload do nothing.
            _parentsChangeListener?.Dispose();
            _parentsChangeListener = null;
        }
    }
}

/*
 * Adapts a hierarchy's parent chain for a parents widget, in either viewing or editing mode, which
 * is fixed at construction. LoadAsync fetches the parents and, when editing, derives a mutable
 * list from them with AsMutable; Parents, the displayed items and parent lookups all read
 * whichever list the mode selects. In viewing mode the items are the loaded parents as they are.
 * In editing mode there is one item per parent definition, filled or empty. Edits change the
 * mutable list and are then written back with SetParentsAsync inside the listener's
 * ExecuteSuppressedAsync. Change events from the hierarchy replace both lists and are passed on to
 * this accessor's own subscribers. Unload drops the listener, and a later LoadAsync creates it
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util.Event;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public class ParentsFullHierarchyAccessor : IParentsHierarchyAccessor
    {
        private readonly ICoreHierarchy _hierarchy;
        private readonly bool _editing;
        private readonly ParentSearchGetQueryDelegate _getSearchQueryDelegate;

        private ICoreHierarchicalParents _parents;
        private ICoreMutableHierarchicalParents _mutableParents;

        private SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs> _parentsChangeListener;

        /// <summary>
        /// False before LoadAsync, while Parents is still null, and also when the loaded list is
        /// empty.
        /// </summary>
        public bool HasParents => Parents?.Any() == true;

        /// <summary>
        /// Viewing mode reads the loaded list and editing mode reads the mutable one, so every
        /// lookup below follows the mode.
        /// </summary>
        public IReadOnlyList<ICoreHierarchicalParent> Parents => _editing ? _mutableParents : _parents;
        public IReadOnlyList<ICoreHierarchicalParentDefinition> ParentDefinitions => _hierarchy.Definition.Parents;

        public ParentsFullHierarchyAccessor(ICoreHierarchy hierarchy, bool editing, ParentSearchGetQueryDelegate getSearchQueryDelegate)
        {
            _hierarchy = hierarchy;
            _editing = editing;
            _getSearchQueryDelegate = getSearchQueryDelegate;

            // Subscribes to the hierarchy's ParentsChanged event by name as soon as the accessor
            // exists, even before LoadAsync.
            _parentsChangeListener = new SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs>(_hierarchy, nameof(ICoreHierarchy.ParentsChanged), OnParentsChanged);
        }

        public async Task LoadAsync()
        {
            // Unload sets the listener to null, so this check lets an accessor be loaded again
            // after Unload and still receive change events.
            if (_parentsChangeListener == null)
                _parentsChangeListener = new SuppressableEventListener<ICoreHierarchy, ICoreHierarchy, CoreHierarchicalParentsChangedEventArgs>(_hierarchy, nameof(ICoreHierarchy.ParentsChanged), OnParentsChanged);

            _parents = await _hierarchy.GetParentsAsync();

            if (_editing)
                _mutableParents = _parents.AsMutable();
        }

        public IReadOnlyList<ParentsHierarchyItem> GetDisplayedItems()
        {
            return _editing ? GetDisplayedItemsForEditing() : GetDisplayedItemsForViewing();
        }

        private IReadOnlyList<ParentsHierarchyItem> GetDisplayedItemsForViewing()
        {
            // An empty result before LoadAsync rather than null.
            if (_parents == null)
                return new ParentsHierarchyItem[0];

            return _parents.Select(ParentsHierarchyItem.CreateExistingItem).ToArray();
        }

        private IReadOnlyList<ParentsHierarchyItem> GetDisplayedItemsForEditing()
        {
            // Follows definition order, not parent order. For definitions [A, B, C] with parents
            // only for A and C, the result is [A filled, B empty, C filled]. If two parents share
            // a definition, only the first is shown.
            return _hierarchy.Definition.Parents.Select(parentDefinition =>
            {
                var existingParent = FindFirstParentWithDefinition(parentDefinition);

                if (existingParent != null)
                    return ParentsHierarchyItem.CreateExistingItem(existingParent);

                return ParentsHierarchyItem.CreateEmptyItem(parentDefinition);

            }).ToArray();
        }

        public ParentSearchDescription GetParentSearchDescription(ParentsHierarchyItem hierarchyItem)
        {
            var displayedParent = GetDisplayedParentOfParentDefinition(hierarchyItem);
            // The query is null when no delegate was given.
            var query = _getSearchQueryDelegate?.Invoke(hierarchyItem.ParentDefinition);

            if (displayedParent != null)
            {
                // Asks the hierarchy how this slot links to the nearest filled slot above it. When
                // it returns null, the unconstrained search below is used.
                var parentLinkQueryDescription = _hierarchy.GetParentLinkQueryDescription(hierarchyItem.ParentDefinition, displayedParent);

                if (parentLinkQueryDescription != null)
                {
                    return new ParentSearchDescription(
                        hierarchyItem.ParentDefinition.ObjectType,
                        displayedParent.ObjectType,
                        displayedParent.Guid,
                        parentLinkQueryDescription,
                        query);
                }
            }

            // This is the search without an ancestor constraint, filtered only by the slot's
            // object type and the optional query.
            return new ParentSearchDescription(
                hierarchyItem.ParentDefinition.ObjectType,
                null,
                null,
                null,
                query);
        }

        private ICoreHierarchicalParent GetDisplayedParentOfParentDefinition(ParentsHierarchyItem hierarchyItem)
        {
            // IndexOf returns -1 for an unknown definition and 0 for the top slot, and neither has
            // a slot above it, so both return null.
            var indexOfThisHierarchyDefinition = _hierarchy.Definition.Parents.ToList().IndexOf(hierarchyItem.ParentDefinition);

            if (indexOfThisHierarchyDefinition <= 0)
                return null;

            // Walks upward to the nearest filled slot. For definitions [A, B, C], item C, B empty
            // and A filled, A's parent is returned.
            for (var i = indexOfThisHierarchyDefinition - 1; i >= 0; i--)
            {
                var parentDefinition = _hierarchy.Definition.Parents[i];
                var existingParent = FindFirstParentWithDefinition(parentDefinition);

                if (existingParent != null)
                    return existingParent;
            }

            return null;
        }

        private ICoreHierarchicalParent FindFirstParentWithDefinition(ICoreHierarchicalParentDefinition parentDefinition)
        {
            // Null before LoadAsync. Otherwise it returns the first parent whose definition
            // compares equal to the given one.
            return Parents?.FirstOrDefault(parent => parent.Definition == parentDefinition);
        }

        public async Task SetParentAsync(ParentsHierarchyItem hierarchyItem, DorvaLin.Core.Framework.Data.ICoreDataObject parentCoreDataObject)
        {
            // In viewing mode this method, like RemoveParentAsync, does nothing and raises no
            // error.
            if (_editing)
            {
                await _mutableParents.ChangeParentAsync(parentCoreDataObject);
                await ApplyChangesAsync();
            }
        }

        public async Task RemoveParentAsync(ParentsHierarchyItem hierarchyItem)
        {
            // Empty items carry a null Parent, so removing an empty slot does nothing.
            if (_editing && hierarchyItem.Parent != null)
            {
                _mutableParents.RemoveParent(hierarchyItem.Parent);
                await ApplyChangesAsync();
            }
        }

        public event CoreHierarchicalParentsChangedEventHandler ParentsChanged;

        private void OnParentsChanged(ICoreHierarchy hierarchy, CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            // An external change overwrites both lists wholesale.
            _parents = eventArgs.NewParents;

            if (_editing)
                _mutableParents = _parents.AsMutable();

            // Forwarded with the hierarchy as sender, after the local state has been updated.
            ParentsChanged?.Invoke(hierarchy, eventArgs);
        }

        private async Task ApplyChangesAsync()
        {
            // The write is made inside the listener's suppressed execution, since this accessor is
            // itself the source of the change.
            await _parentsChangeListener.ExecuteSuppressedAsync(async () =>
            {
                await _hierarchy.SetParentsAsync(_mutableParents);
            });
        }

        public void Unload()
        {
            // The null-conditional call makes repeated Unload calls harmless.
            _parentsChangeListener?.Dispose();
            _parentsChangeListener = null;
        }
    }
}

/*
 * Declares an accessor over a parents hierarchy: it loads asynchronously, returns the displayed
 * items, sets or removes a parent per item, builds a search description for an item, raises
 * ParentsChanged and can be unloaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor
{
    public interface IParentsHierarchyAccessor
    {
        bool HasParents { get; }

        Task LoadAsync();

        IReadOnlyList<ParentsHierarchyItem> GetDisplayedItems();

        Task SetParentAsync(ParentsHierarchyItem item, ICoreDataObject parentCoreDataObject);

        Task RemoveParentAsync(ParentsHierarchyItem item);

        ParentSearchDescription GetParentSearchDescription(ParentsHierarchyItem item);

        event CoreHierarchicalParentsChangedEventHandler ParentsChanged;

        void Unload();
    }
}

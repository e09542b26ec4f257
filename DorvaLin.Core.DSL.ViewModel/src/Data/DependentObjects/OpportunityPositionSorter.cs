/*
 * Orders opportunity positions depth-first: top-level positions, those whose group GUID is null,
 * come first, sorted by their position in group, and each group is directly followed by its own
 * children, sorted the same way and expanded recursively. Null or empty input yields an empty
 * list. A position whose group GUID matches no group in the input, or whose group is not reached
 * from the top level, does not appear in the output.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    [CoreDependentObjectSorter("GWOPPORTUNITYPOS")]
    public class OpportunityPositionSorter : ICoreDependentObjectSorter
    {
        public IEnumerable<IDependentCoreDataObject> Sort(IEnumerable<IDependentCoreDataObject> dependentObjects)
        {
            List<IDependentCoreDataObject> sortedDependentObjects = new List<IDependentCoreDataObject>();
            // The input is taken as a read-only list because it is scanned again for each group's
            // children.
            IReadOnlyList<IDependentCoreDataObject> dependentObjectsList = dependentObjects?.ToReadOnlyListOrSelf();

            if (dependentObjectsList == null || !dependentObjectsList.Any())
            {
                return sortedDependentObjects;
            }

            // Sorting starts from the top-level items, and the recursion appends to the shared
            // result list in output order.
            InsertSortedItemsIntoTargetList(GetRootItems(dependentObjectsList), dependentObjectsList, sortedDependentObjects);

            return sortedDependentObjects;
        }

        private static IEnumerable<IDependentCoreDataObject> GetRootItems(IEnumerable<IDependentCoreDataObject> items)
        {
            return GetGroupChildren(null, items);
        }

        private static void InsertSortedItemsIntoTargetList(IEnumerable<IDependentCoreDataObject> currentItems,
                                                            IReadOnlyList<IDependentCoreDataObject> allItems,
                                                            ICollection<IDependentCoreDataObject> targetList)
        {
            IEnumerable<IDependentCoreDataObject> sortedChildren = SortByPositionInGroup(currentItems);

            foreach (IDependentCoreDataObject childItem in sortedChildren)
            {
                targetList.Add(childItem);
                
                // A group's children are added right after the group itself, before its next
                // sibling.
                if (OpportunityPositionUtils.IsGroup(childItem))
                {
                    InsertSortedItemsIntoTargetList(GetGroupChildren(childItem.GGUID, allItems), allItems, targetList);
                }
            }
        }

        private static IEnumerable<IDependentCoreDataObject> SortByPositionInGroup(IEnumerable<IDependentCoreDataObject> items)
        {
            // Positions without a position in group sort last through int.MaxValue, and OrderBy
            // keeps ties in input order. For example, positions 2, none and 0 come out as 0, 2,
            // none.
            return items.OrderBy(item => OpportunityPositionUtils.GetPositionInGroup(item)
                                                                 .GetValueOrDefault(int.MaxValue));
        }

        private static IEnumerable<IDependentCoreDataObject> GetGroupChildren(GUID groupItemGuid,
                                                                             IEnumerable<IDependentCoreDataObject> allItems)
        {
            // Each call scans all items; passing null as groupItemGuid selects the top-level
            // positions.
            return allItems.Where(item => groupItemGuid == OpportunityPositionUtils.GetGroupGuid(item));
        }
    }
}

/*
 * Keeps an opportunity position's PositionInGroup at the end of its group whenever it is saved new
 * or moved to another group, while edits that leave the group alone keep their order.
 * OnDataObjectSet records the group the position was loaded with, and OnBeforeSave compares
 * against it. It loads the sibling positions from the parent's dependent collection, clears a new
 * position's group if no sibling group with that GGUID exists, then sets the position one past the
 * highest other position in its group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    /// <summary>
    /// Runs only while editing, for the default XrmBackend.
    /// </summary>
    [CoreDataObjectListener("GWOPPORTUNITYPOS", EditingOnly = true, Backend = default(XrmBackend))]
    public class OpportunityPositionGroupOrderingListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// The group GUID last seen for the current object, from loading or from the last
        /// reordering save; a differing group on save triggers reordering.
        /// </summary>
        GUID _knownGroupGuid;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            base.OnDataObjectSet(coreDataObject);

            if(coreDataObject is IDependentCoreDataObject positionCoreDataObject)
            {
                _knownGroupGuid = positionCoreDataObject.GetGroupGuid();
            }
        }

        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            await base.OnBeforeSave(coreDataObject);

            if(coreDataObject is IDependentCoreDataObject positionCoreDataObject)
            {
                var groupGuid = positionCoreDataObject.GetGroupGuid();

                var allPositionCoreDataObjects = await GetAllDependentCoreDataObjectsFromParentAsync(positionCoreDataObject);

                // A new position pointing at a group that is not among the siblings is moved out
                // of any group rather than saved under a missing group. With no parent, the
                // sibling list is empty, so any group on a new position is cleared.
                if(positionCoreDataObject.IsNew && groupGuid != null)
                {
                    if(!GroupExists(groupGuid, allPositionCoreDataObjects))
                    {
                        // Keeps the local copy in step with the cleared field, so the value stored
                        // at the end is null.
                        groupGuid = null;
                        positionCoreDataObject[FieldNames.OpportunityPosition.GroupGuid].SetValue((GUID)null);
                    }
                }

                // New positions are always placed; existing ones only when their group differs
                // from the one recorded.
                if(!positionCoreDataObject.IsNew && groupGuid == _knownGroupGuid)
                {
                    return;
                }

                MovePositionToEndOfCurrentGroup(positionCoreDataObject, allPositionCoreDataObjects);
                // Recording the group saved with means a second save without a group change does
                // not move the position again.
                _knownGroupGuid = groupGuid;
            }
        }

        async Task<IReadOnlyList<IDependentCoreDataObject>> GetAllDependentCoreDataObjectsFromParentAsync(IDependentCoreDataObject positionCoreDataObject)
        {
            if(positionCoreDataObject?.Parent == null ||
               !positionCoreDataObject.Parent.DependentObjects.TryGetDependentObjectCollection(positionCoreDataObject.ObjectType, out var positionDependentCoreDataObject))
            {
                return Array.Empty<IDependentCoreDataObject>();
            }

            // Loads the collection first, so siblings not yet fetched still count for the group
            // check and the highest position.
            await positionDependentCoreDataObject.EnsureLoadedAsync();

            return positionDependentCoreDataObject.GetObjects(false) ?? Array.Empty<IDependentCoreDataObject>();
        }

        bool GroupExists(GUID groupGuid, IEnumerable<IDependentCoreDataObject> allPositionCoreDataObjects)
        {
            return allPositionCoreDataObjects.Any(position => position.IsGroup() && position.GGUID == groupGuid);
        }

        void MovePositionToEndOfCurrentGroup(IDependentCoreDataObject positionCoreDataObject, IEnumerable<IDependentCoreDataObject> allPositionCoreDataObjects)
        {
            var lastPositionForGroup = CalculateLastPositionForGroup(positionCoreDataObject, allPositionCoreDataObjects);
            SetPositionInGroup(positionCoreDataObject, lastPositionForGroup);
        }

        int CalculateLastPositionForGroup(IDependentCoreDataObject positionCoreDataObject, IEnumerable<IDependentCoreDataObject> allPositionCoreDataObjects)
        {
            var groupGuid = positionCoreDataObject.GetGroupGuid();
            // Excludes the position itself so its own current value does not push the result up.
            // Example: siblings in the group at 0, 2 and 5 give 6; no siblings give -1 + 1 = 0.
            return GetChildItems(groupGuid, allPositionCoreDataObjects)
                .Where(item => !item.IsEquivalentTo(positionCoreDataObject))
                .Select(GetPositionInGroup)
                .DefaultIfEmpty(-1)
                .Max() + 1;
        }

        IEnumerable<IDependentCoreDataObject> GetChildItems(GUID groupGuid, IEnumerable<IDependentCoreDataObject> allPositionCoreDataObjects)
        {
            // A null group GUID matches all positions whose group GUID is also null.
            return allPositionCoreDataObjects.Where(positionCoreDataObject => positionCoreDataObject.GetGroupGuid() == groupGuid);
        }

        int GetPositionInGroup(IDependentCoreDataObject positionCoreDataObject)
        {
            // A missing PositionInGroup counts as 0 when finding the highest.
            return positionCoreDataObject.GetPositionInGroup() ?? 0;
        }

        void SetPositionInGroup(IDependentCoreDataObject positionCoreDataObject, int positionInGroup)
        {
            positionCoreDataObject[FieldNames.OpportunityPosition.PositionInGroup].SetValue<int>(positionInGroup);
        }
    }
}

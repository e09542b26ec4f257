/*
 * Works out, for an appointment or holiday being edited, which permission owners already have
 * something booked in the same time span, and marks each owner's permission item as Busy, Free or
 * Unknown. UpdateConflictsAsync is the entry point: it checks the client feature and the object
 * type, keys the items by owner GUID, and sets them all to Unknown. It then asks the backend for
 * conflicts through one of two queries. The results are written back on the main thread through
 * the dispatcher, so item state is only changed there. If the backend fails, items go back to
 * Unknown; if the call is cancelled, they are left as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using FieldNames = LorleRix.DomainEntity.FieldNames;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking
{
    /// <summary>
    /// Computes and applies free/busy state for permission items against the start and end dates of
    /// a core data object.
    /// </summary>
    public class PermissionConflictChecker : IPermissionConflictChecker
    {
        private readonly IBackend _backend;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFeatureSet _featureSet;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISession _session;
        /// <summary>
        /// Object types searched by the free/busy query; these are the same two types that
        /// ConflictCheckingAllowed accepts.
        /// </summary>
        private readonly IReadOnlyList<ObjectTypeName> _requestedObjectTypes = new[] { ObjectTypeNames.Appointment, ObjectTypeNames.Holiday };

        /// <summary>
        /// Only stores its dependencies; nothing is checked or called here.
        /// </summary>
        public PermissionConflictChecker(
            IBackend backend,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFeatureSet featureSet,
            IServerFeatureSet serverFeatureSet,
            ICoreDataObjectFactory coreDataObjectFactory,
            ISession session)
        {
            _backend = backend;
            _mainThreadDispatcher = mainThreadDispatcher;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _featureSet = featureSet;
            _serverFeatureSet = serverFeatureSet;
            _coreDataObjectFactory = coreDataObjectFactory;
            _session = session;
        }

        public async Task UpdateConflictsAsync(
            ICoreDataObject coreDataObject,
            IEnumerable<IInternalPermissionItemViewModel> permissionItemViewModels,
            IProgressTracker progressTracker,
            CancellationToken cancellationToken = default)
        {
            // Returns early without touching any item state when the client feature is off or the
            // object is not an appointment or holiday.
            if (!_featureSet.PermissionConflictChecking.IsAvailable)
                return;

            if (!ConflictCheckingAllowed(coreDataObject))
                return;

            // Items whose owner has no GUID are dropped, so they never receive a free/busy state
            // from this method.
            var itemsByGguid = GroupItemsByGguid(permissionItemViewModels);
            if (itemsByGguid.Count == 0)
                return;

            // Every keyed item is set to Unknown before the query, so stale Busy or Free states
            // are never shown while it runs.
            Reset(itemsByGguid);

            // The progress tracker is optional; with null the check simply runs without progress
            // reporting.
            if (progressTracker == null)
                await CheckConflicts(coreDataObject, itemsByGguid, cancellationToken);
            else
                await progressTracker.ExecuteAsync(async () => await CheckConflicts(coreDataObject, itemsByGguid, cancellationToken));
        }

        /// <summary>
        /// Decides by object type name alone; no field of the object is read.
        /// </summary>
        public bool ConflictCheckingAllowed(ICoreDataObject coreDataObject)
        {
            var objectTypeName = coreDataObject.ObjectTypeName;
            return objectTypeName.Equals(ObjectTypeNames.Appointment) || objectTypeName.Equals(ObjectTypeNames.Holiday);
        }

        /// <summary>
        /// Owner GUIDs must be unique, because Dictionary.Add throws ArgumentException when the
        /// same key is added twice.
        /// </summary>
        private Dictionary<GUID, IInternalPermissionItemViewModel> GroupItemsByGguid(IEnumerable<IInternalPermissionItemViewModel> permissionItemViewModels)
        {
            var itemsByGguid = new Dictionary<GUID, IInternalPermissionItemViewModel>();
            foreach (var permissionItemViewModel in permissionItemViewModels)
            {
                var ownerGuid = permissionItemViewModel.OwnerGuid;

                if (ownerGuid != null)
                    itemsByGguid.Add(ownerGuid, permissionItemViewModel);
            }

            return itemsByGguid;
        }

        private async Task CheckConflicts(
            ICoreDataObject coreDataObject,
            Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid,
            CancellationToken cancellationToken)
        {
            // OperationCanceledException, RequestCanceledException and BackendException are caught
            // here; any other exception reaches the caller of UpdateConflictsAsync.
            try
            {
                var conflictingAppointments = await GetConflicts(coreDataObject, itemsByGguid, cancellationToken);

                // On cancellation the results are discarded and items keep the Unknown state set
                // by Reset.
                if (cancellationToken.IsCancellationRequested)
                    return;

                _mainThreadDispatcher.Invoke(() => SetConflictStates(conflictingAppointments, itemsByGguid));
            }
            catch (OperationCanceledException)
            {
                // we can safely do nothing here, cancelled has already been handled by task handling
            }
            catch (RequestCanceledException)
            {
                // we can safely do nothing here, cancelled has already been handled by task handling
            }
            catch (BackendException)
            {
                // After a backend error the items are set to Unknown again, so a failed query
                // never leaves a guessed Busy or Free state.
                Reset(itemsByGguid);
            }
        }

        /// <summary>
        /// Marshals to the main thread because the items are view models.
        /// </summary>
        private void Reset(Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid)
        {
            _mainThreadDispatcher.Invoke(() => SetStateToUnknown(itemsByGguid.Values));
        }

        private async Task<ConflictingItemsDictionary> GetConflicts(
            ICoreDataObject coreDataObject,
            Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid,
            CancellationToken cancellationToken)
        {
            // The smart-search free/busy query is used only when the server offers it and the
            // session has smart search active; a missing SmartSearch setting counts as inactive.
            if (_serverFeatureSet.ConflictCheckingThroughSmartSearch.IsAvailable && (_session.Settings.SmartSearch?.IsActive ?? false))
                return await GetConflictingItemsWithSmartSearchFreeBusy(coreDataObject, itemsByGguid, cancellationToken);

            return await GetConflictingItemsWithAppointmentConflicts(coreDataObject, itemsByGguid, cancellationToken);
        }

        private async Task<ConflictingItemsDictionary> GetConflictingItemsWithSmartSearchFreeBusy(
            ICoreDataObject coreDataObject,
            Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid,
            CancellationToken cancellationToken)
        {
            var ownerReferences = itemsByGguid.Keys.ToList();
            // Only the requested types that the repository actually defines are sent, so an
            // undefined type is left out of the query.
            var objectTypeNames = _requestedObjectTypes.Intersect(_objectTypeDefinitionRepository.ObjectTypeNames);
            var startDt = coreDataObject[FieldNames.StartDt].GetValue<DateTime>();
            var endDt = coreDataObject[FieldNames.EndDt].GetValue<DateTime>();

            // A new object with no GGUID has nothing to exclude; a saved one is excluded so it
            // cannot conflict with itself.
            var excludedGuids = coreDataObject.GGUID != null
                ? new[] { new DataObjectTag(coreDataObject.ObjectTypeName, coreDataObject.GGUID) }
                : Array.Empty<DataObjectTag>();
            return await _backend.ExecuteFreeBusySearch(startDt, endDt, ownerReferences, objectTypeNames, excludedGuids, cancellationToken);
        }

        private async Task<ConflictingItemsDictionary> GetConflictingItemsWithAppointmentConflicts(
            ICoreDataObject coreDataObject,
                Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid,
                CancellationToken cancellationToken)
        {
            var startDt = coreDataObject[FieldNames.StartDt].GetValue<DateTime>();
            var endDt = coreDataObject[FieldNames.EndDt].GetValue<DateTime>();
            // This query identifies owners by OwnerOid, while the smart-search query uses the GUID
            // keys.
            var permisssionOwnerOidItems = itemsByGguid.Values.Select(awarer => awarer.OwnerOid);

            var conflicts =
                await _backend.GetConflictingAppointments(startDt, endDt, permisssionOwnerOidItems, coreDataObject.GGUID, cancellationToken);

            return CreateConflictingItemsDictionaryFromDataObjectList(conflicts);
        }

        /// <summary>
        /// Turns a flat list of conflicting objects into lists keyed by participant GUID. For
        /// example, conflict A with PARTICIPANTGUIDS "g1,g2" and conflict B with "g2" give g1 → [A]
        /// and g2 → [A, B].
        /// </summary>
        private static ConflictingItemsDictionary CreateConflictingItemsDictionaryFromDataObjectList(DataObjectList conflicts)
        {
            var conflictingItemsHashTable = new ConflictingItemsDictionary();

            foreach (var conflict in conflicts.Objects)
            {
                var participantGuids = conflict.GetField<string>((FieldName)"PARTICIPANTGUIDS").Split(',');

                foreach (var participantGuid in participantGuids)
                {
                    // The list for a participant is created on first sight, so an object shared by
                    // several participants lands in each of their lists.
                    if (!conflictingItemsHashTable.ContainsKey(participantGuid))
                        conflictingItemsHashTable[participantGuid] = new DataObjectList(Array.Empty<IDataObject>());

                    conflictingItemsHashTable[participantGuid].AddObject(conflict);
                }
            }

            return conflictingItemsHashTable;
        }


        /// <summary>
        /// Marks busy items first, then sets Free on every item that did not end up Busy, so each
        /// keyed item ends as either Busy or Free.
        /// </summary>
        private void SetConflictStates(ConflictingItemsDictionary conflictingItems, Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid)
        {
            SetBusyState(conflictingItems, itemsByGguid);
            SetAvailableState(itemsByGguid.Values);
        }

        private void SetBusyState(ConflictingItemsDictionary conflictingItems, Dictionary<GUID, IInternalPermissionItemViewModel> itemsByGguid)
        {
            foreach (var conflictingItem in conflictingItems)
            {
                // Entries with an empty list, or keyed by a participant outside the current items,
                // are skipped. Busy items carry their conflicts wrapped as core mass data.
                if (conflictingItem.Value.Objects.Any() && itemsByGguid.ContainsKey(conflictingItem.Key))
                    itemsByGguid[conflictingItem.Key].SetFreeBusyState(FreeBusyState.Busy, _coreDataObjectFactory.CreateCoreMassData(conflictingItem.Value));
            }
        }

        /// <summary>
        /// Free items get null conflict data, so no stale conflict list stays attached to them.
        /// </summary>
        private void SetAvailableState(Dictionary<GUID, IInternalPermissionItemViewModel>.ValueCollection itemsByGguid)
        {
            foreach (var itemByGguid in itemsByGguid)
            {
                // keep busy state as it could come from saved appointments etc. which are not in scope of the current holiday change
                if (itemByGguid.FreeBusyState != FreeBusyState.Busy)
                    itemByGguid.SetFreeBusyState(FreeBusyState.Free, null);
            }
        }

        /// <summary>
        /// Unknown also clears any conflict data by passing null.
        /// </summary>
        private void SetStateToUnknown(Dictionary<GUID, IInternalPermissionItemViewModel>.ValueCollection itemsByGguid)
        {
            foreach (var itemByGguid in itemsByGguid)
            {
                itemByGguid.SetFreeBusyState(FreeBusyState.Unknown, null);
            }
        }
    }
}

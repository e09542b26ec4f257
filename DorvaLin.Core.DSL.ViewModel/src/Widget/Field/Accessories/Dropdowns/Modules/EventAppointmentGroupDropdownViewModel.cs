/*
 * Supplies dropdown suggestions for an appointment's group by collecting the group names already
 * used by other appointments linked to the same event. GetItemsAsync starts one shared load task
 * on first use, and later calls reuse it. The load resolves the event through the appointment's
 * event link, fetches the linked appointments from the backend and reduces them to a sorted list
 * of distinct names. Typed text filters that list, and choosing an item writes its caption back
 * into the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns.Modules
{
    public class EventAppointmentGroupDropdownViewModel : FieldDropdownViewModel
    {
        private readonly IBackend _backend;

        /// <summary>
        /// Cached result of the single backend load; it is shared by every caller until a failure
        /// clears it.
        /// </summary>
        private Task<IReadOnlyList<string>> _loadAppointmentGroupsTask;

        private readonly object _lock = new object();

        public EventAppointmentGroupDropdownViewModel(IMainThreadDispatcher mainThreadDispatcher,
            IDelayedExecutorFactory delayedExecutorFactory,
            IBackend backend) : base(mainThreadDispatcher, delayedExecutorFactory)
        {
            _backend = backend;
        }

        protected override async Task<IEnumerable<ICrossListItem>> GetItemsAsync(string editorValue, CancellationToken cancellationToken = default)
        {
            // A null flag counts the same as false, so appointments not marked as part of an event
            // get no suggestions.
            if (CoreDataObject[FieldNames.Appointment.IsPartOfEvent].GetValue<bool?>() != true)
                return Enumerable.Empty<ICrossListItem>();
            
            lock (_lock)
            {
                // The lock makes sure only one load starts, even when several requests arrive at
                // once.
                if (_loadAppointmentGroupsTask == null)
                {
                    _loadAppointmentGroupsTask = LoadAppointmentGroupsFromBackendAsync();
                }
            }

            try
            {
                var appointmentGroups = await _loadAppointmentGroupsTask;
                // Cancellation is checked only after the shared task finishes, so one cancelled
                // caller does not cancel the load that other callers are waiting on.
                cancellationToken.ThrowIfCancellationRequested();
                
                if (!string.IsNullOrEmpty(editorValue))
                    return ExecuteAppointmentGroupSearch(editorValue, appointmentGroups);
                
                return appointmentGroups.Select(appointmentGroupName => new AppointmentGroupDropdownResultItemViewModel(appointmentGroupName));
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that cancellation reaches the caller and is not turned into an empty
                // list.
                throw;
            }
            catch
            {
                // Any other failure drops the cached task, so the next request starts a new
                // backend load.
                _loadAppointmentGroupsTask = null;
                return Enumerable.Empty<ICrossListItem>();
            }
        }

        private IEnumerable<ICrossListItem> ExecuteAppointmentGroupSearch(string searchTerm,
            IEnumerable<string> appointmentGroups)
        {
            // Matches substrings anywhere in the name, ignoring case under the current culture:
            // "con" matches both "Conference" and "Icon Review".
            return appointmentGroups.Where(appointmentGroup => appointmentGroup.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) != -1)
                                    .Select(appointmentGroupName => new AppointmentGroupDropdownResultItemViewModel(appointmentGroupName));
        }
        
        private async Task<IReadOnlyList<string>> LoadAppointmentGroupsFromBackendAsync()
        {
            // With no event link, or a link that has no target, no query is sent and the result is
            // empty.
            var eventGuid = await GetEventGuidForAppointmentAsync();
            if (eventGuid == null)
            {
                return Array.Empty<string>();
            }

            var appointmentsForEventList = await GetAppointmentsForEventAsync(eventGuid);
            if (appointmentsForEventList?.Objects != null && appointmentsForEventList.Objects.Any())
            {
                // Empty and null names are dropped, then duplicates are removed and the rest is
                // sorted: null, "B", "", "A", "B" becomes "A", "B".
                return appointmentsForEventList.Objects.Select(dataObject => dataObject.GetField<string>(FieldNames.Appointment.AppointmentGroup))
                    .Where(appointmentGroup => !string.IsNullOrEmpty(appointmentGroup))
                    .Distinct()
                    .OrderBy(groupName => groupName)
                    .ToReadOnlyListOrSelf();
            }

            return Array.Empty<string>();
        }

        private async Task<GUID> GetEventGuidForAppointmentAsync()
        {
            // The event link is read from the field named by the event-name field handler.
            var eventLinkValue = CoreDataObject[AppointmentEventNameFieldHandler.EventLinkFieldName].GetValue<Framework.Data.ValueType.ILinkValue>();
            if (eventLinkValue == null)
            {
                return null;
            }

            var eventLink = await eventLinkValue.GetLinkAsync();
            // Null is returned when the link cannot be resolved.
            return eventLink?.TargetGuid;
        }

        private async Task<IDataObjectList> GetAppointmentsForEventAsync(GUID eventGuid)
        {
            // Requests only the first page of up to 100 linked appointments, across all accessible
            // teams, and loads only the group field.
            return await _backend.GetLinkedDataObjects(
                sourceObjectTypeName: ObjectTypeNames.Event, 
                sourceGuid: eventGuid,
                targetObjectTypeName: ObjectTypeNames.Appointment,
                linkQueryDescriptions: new[]
                {
                    new LinkQueryDescription()
                    {
                        Attribute = "EV_APPOINTMENT"
                    }                
                }, 
                query: new Query()
                {
                    TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Appointment)
                }, 
                page: 1, 
                entriesPerPage: 100,
                fields: new []{FieldNames.Appointment.AppointmentGroup});
        }

        protected override async Task OnItemSelectedAsync(ICrossListItem item)
        {
            await base.OnItemSelectedAsync(item);
            if (item != null)
            {
                // The chosen group name becomes the field's value, so a null selection leaves the
                // value unchanged.
                SetValue(item.Caption);
            }
        }

        /// <summary>
        /// List row that shows only a group name, with no description, no icon and no navigation
        /// arrow.
        /// </summary>
        private class AppointmentGroupDropdownResultItemViewModel : BaseViewModel, ICrossListItem
        {
            public string Caption { get; }

            public string Description => null;
            public ICrossImage Icon => null;
            public bool NavigationArrowVisible { get; } = false;

            public AppointmentGroupDropdownResultItemViewModel(string appointmentGroupName)
            {
                Caption = appointmentGroupName;
            }
        }
    }
}

/*
 * Drives a widget that shows the appointments of the event referenced by the event registration in
 * the current context and writes the user's choices back as appointment registrations.
 * ApplyContext loads the appointments and the appointment registrations already linked to that
 * event registration into two dictionaries keyed by appointment GUID, then builds the Nodes list
 * from them. After the parent dialog saves, OnAfterRegistrationSavedAsync waits for any load still
 * running, works out which registrations to create, update or cancel, and sends those changes to
 * the backend in that order. Initialize must run before ApplyContext, because ApplyContext
 * reevaluates the visibility token that Initialize creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Condition;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Events;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using FieldNames = LorleRix.DomainEntity.FieldNames;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
    public class RegisteredAppointmentsSelectorViewModel : WidgetViewModel<RegisteredAppointmentsSelectorDefinition>
    {
        #region Fields

        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly DorvaLin.Core.Framework.Common.Threading.IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;

        /// <summary>
        /// Created in Initialize; the condition it wraps is true only while Nodes has at least one
        /// entry.
        /// </summary>
        private IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Set at the end of loading. It decides both whether Nodes is filled and which change set
        /// OnAfterRegistrationSavedAsync computes.
        /// </summary>
        private bool _isRegisteringToAppointmentAllowed;

        /// <summary>
        /// The primary context object. New appointment registrations copy its state, type and event
        /// number, and it is where they are linked back to.
        /// </summary>
        private ICoreDataObject _eventRegistrationCoreDataObject;

        /// <summary>
        /// Holds the load started in ApplyContext so that a save arriving mid-load can await it. It
        /// is reset to null once the load finishes.
        /// </summary>
        private Task _initializeWidgetTask;

        #endregion

        #region Properties

        public string Caption
        {
            get => _caption;
            private set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }


        public List<IRegisteredAppointmentsSelectorNodeViewModel> Nodes
        {
            get => _nodes;
            private set
            {
                if (value == null)
                {
                    return;
                }

                _nodes = value;
                OnPropertyChanged(nameof(Nodes));
            }
        }

        /// <summary>
        /// A new command is built on every read, so callers should not rely on getting the same
        /// instance back.
        /// </summary>
        public ICommand<IRegisteredAppointmentsSelectorNodeViewModel> ItemSelectedCommand =>
            new SimpleCommand<IRegisteredAppointmentsSelectorNodeViewModel>(OnItemSelected);

        #endregion

        private static readonly ILogger Logger = LogManager.Get<RegisteredAppointmentsSelectorViewModel>();

        /// <summary>
        /// Maps appointment GUID to the existing appointment registration for it. Appointments
        /// without a registration have no entry.
        /// </summary>
        private readonly Dictionary<GUID, ICoreDataObject> _registrationForAppointment =
            new Dictionary<GUID, ICoreDataObject>();

        /// <summary>
        /// Every appointment loaded for the event, keyed by GUID. It is the lookup source when new
        /// registrations are created.
        /// </summary>
        private readonly Dictionary<GUID, ICoreDataObject> _appointments =
            new Dictionary<GUID, ICoreDataObject>();

        private List<IRegisteredAppointmentsSelectorNodeViewModel> _nodes = new List<IRegisteredAppointmentsSelectorNodeViewModel>();
        private string _caption;

        #region Constructors

        public RegisteredAppointmentsSelectorViewModel(
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            DorvaLin.Core.Framework.Common.Threading.IMainThreadDispatcher mainThreadDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDataObjectInitializerFactory dataObjectInitializerFactory )
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
        }

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();
            // The condition reads Nodes on each evaluation, so it turns true only after Nodes is
            // replaced by a non-empty list.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() => Nodes.Any(), false);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            Caption = Definition?.Caption ?? string.Empty;

            // If the context has no primary data object, or that object has no event GUID, nothing
            // is loaded and Nodes stays empty.
            if (context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem) &&
                dataObjectContextItem.DataObject != null)
            {
                _eventRegistrationCoreDataObject = dataObjectContextItem.DataObject;
                // The null-conditional yields a null GUID when the field is absent, and that case
                // skips the whole load.
                GUID eventGuid = _eventRegistrationCoreDataObject[FieldNames.EventRegistration.EventGuid]?
                    .GetValue<GUID>();
                if (eventGuid != null)
                {
                    _initializeWidgetTask = ExecuteWithProgressAsync(async () =>
                    {
                        var appointmentsForEvent = await GetAppointmentsForEventAsync(eventGuid);
                        var appointmentRegistrations =
                            await GetAppointmentRegistrationsForEventRegistrationAsync(
                                _eventRegistrationCoreDataObject.GGUID);
                        // An appointment that appears twice just overwrites its own entry. The
                        // matching registration is looked up per appointment within the list
                        // fetched once above.
                        foreach (var appointment in appointmentsForEvent)
                        {
                            _appointments[appointment.GGUID] = appointment;

                            var appointmentRegistration =
                                GetAppointmentRegistrationForAppointment(appointment.GGUID, appointmentRegistrations);
                            if (appointmentRegistration != null)
                            {
                                _registrationForAppointment[appointment.GGUID] = appointmentRegistration;
                            }
                        }

                        _isRegisteringToAppointmentAllowed = await IsRegisteringToAppointmentAllowedAsync(eventGuid);
                        // When registration is not allowed, Nodes keeps its previous, initially
                        // empty, list and the visibility condition stays false.
                        if (_isRegisteringToAppointmentAllowed)
                        {
                            // Nodes is assigned through the dispatcher because its setter raises
                            // PropertyChanged for bound views.
                            _mainThreadDispatcher.Invoke(
                                () => Nodes = CreateAppointmentNodes(appointmentsForEvent));
                        }
                    });
                    // If the load throws, the two following steps are skipped and the task field
                    // keeps the faulted task.
                    await _initializeWidgetTask;
                    _initializeWidgetTask = null;

                    // Force conditions to be reevaluated once the data from the backend is available
                    _visibilityConditionToken.Reevaluate();
                }
            }
        }

        /// <summary>
        /// A missing Event type or a missing object counts as not allowed, and a lookup that throws
        /// is passed on to the caller. The flag is true only when the field holds exactly true.
        /// </summary>
        private async Task<bool> IsRegisteringToAppointmentAllowedAsync(GUID eventGuid)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Event, out var eventObjectType))
            {
                return false;
            }

            ICoreDataObject eventDataObject = await _dataObjectRepository.GetAsync(eventObjectType, eventGuid);

            return eventDataObject != null &&
                   eventDataObject[FieldNames.Event.AllowRegistrationToAppointment].GetValue<bool?>() == true;
        }

        private async Task<IReadOnlyList<ICoreDataObject>> GetAppointmentsForEventAsync(GUID eventGuid)
        {
            try
            {
                // Follows links with the attribute EV_APPOINTMENT from the event to Appointment
                // objects, limited to teams the user can access. Any failure is swallowed and
                // turned into an empty list.
                var appointmentsForEvent = await _backend.GetLinkedDataObjects(
                    ObjectTypeNames.Event, eventGuid, ObjectTypeNames.Appointment,
                    new[] { new LinkQueryDescription { Attribute = "EV_APPOINTMENT" } },
                    new Query() { TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Appointment) });
                var objects = appointmentsForEvent.Objects.Select(dataObject =>
                    _coreDataObjectFactory.CreatePartial(dataObject));
                return objects.ToArray();
            }
            catch
            {
                return Array.Empty<ICoreDataObject>();
            }
        }

        private async Task<IReadOnlyList<ICoreDataObject>> GetAppointmentRegistrationsForEventRegistrationAsync(
            GUID eventRegistrationGuid)
        {
            // A null GUID gives an empty list. Unlike the appointment query, backend errors here
            // are not caught and end the load.
            if (eventRegistrationGuid == null)
            {
                return Array.Empty<ICoreDataObject>();
            }

            // Appointment registrations share the EventRegistration type with their parent. They
            // are found through the EV_REG_APP_REG link, the same attribute that new registrations
            // are linked with.
            var appointmentRegistrations = await _backend.GetLinkedDataObjects(
                ObjectTypeNames.EventRegistration, eventRegistrationGuid,
                ObjectTypeNames.EventRegistration,
                new[]
                {
                    new LinkQueryDescription
                        { Attribute = "EV_REG_APP_REG" }
                }, new Query() { TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.EventRegistration) });
            var objects =
                appointmentRegistrations.Objects.Select(dataObject =>
                    _coreDataObjectFactory.CreatePartial(dataObject));
            return objects.ToArray();
        }

        private ICoreDataObject GetAppointmentRegistrationForAppointment(GUID appointmentGuid,
            IEnumerable<ICoreDataObject> appointmentRegistrations)
        {
            // Appointment registrations store the appointment's GUID in the EventGuid field, the
            // way the creation path fills it, so matching uses that field. If several match, the
            // first one wins.
            return appointmentRegistrations.FirstOrDefault(registration =>
               registration[FieldNames.EventRegistration.EventGuid]?.GetValue<GUID>()?.Equals(appointmentGuid) ==
                true);
        }

        private List<IRegisteredAppointmentsSelectorNodeViewModel> CreateAppointmentNodes(
            IEnumerable<ICoreDataObject> appointmentDataObjects)
        {
            // Sorts by start time, with null starts first under the default nullable comparer.
            // Ties are broken by keyword, ignoring case.
            var sortedAppointments = appointmentDataObjects
                .OrderBy(appointment => appointment[FieldNames.Appointment.Start].GetValue<DateTime?>())
                .ThenBy(appointment => appointment[FieldNames.Keyword].GetValue<string>(),
                    StringComparer.CurrentCultureIgnoreCase).ToArray();
            var modelList = new List<IRegisteredAppointmentsSelectorNodeViewModel>();
            var groups = new Dictionary<string, RegisteredAppointmentsSelectorGroupViewModel>();
            // Ungrouped appointments become single items in sorted order. The first appointment of
            // a group emits the group node followed by all of its members, and later members of
            // that group are skipped. For example, A(no group), B(G), C(no group), D(G) gives A,
            // G, B, D, C.
            foreach (var appointment in sortedAppointments)
            {
                var appointmentGroup = appointment[FieldNames.Appointment.AppointmentGroup].GetValue<string>();
                if (string.IsNullOrEmpty(appointmentGroup))
                {
                    // An appointment counts as registered only when it has a registration whose
                    // state passes RegistrationHasValidState.
                    var isRegistered = _registrationForAppointment.TryGetValue(appointment.GGUID, out var registration) &&
                                       RegistrationHasValidState(registration);
                    modelList.Add(new RegisteredAppointmentsSelectorItemViewModel(appointment, isRegistered));
                }
                else
                {
                    if (!groups.TryGetValue(appointmentGroup, out var group))
                    {
                        // Children are taken from the already sorted array, so inside a group they
                        // keep the start-then-keyword order.
                        List<RegisteredAppointmentsSelectorGroupItemViewModel> subAppointments =
                            sortedAppointments.Where(groupAppointment =>
                                    groupAppointment[FieldNames.Appointment.AppointmentGroup].GetValue<string>() ==
                                    appointmentGroup)
                                .ToArray()
                                .Select(child =>
                                    new RegisteredAppointmentsSelectorGroupItemViewModel(child,
                                        _registrationForAppointment.TryGetValue(child.GGUID, out var appointmentRegistrationDataObject) &&
                                                RegistrationHasValidState(appointmentRegistrationDataObject)))
                                .ToList();

                        group =
                            new RegisteredAppointmentsSelectorGroupViewModel(appointmentGroup, subAppointments);
                        groups[appointmentGroup] = group;
                        foreach (var child in subAppointments)
                        {
                            // Each child gets a back reference to its group node before the nodes
                            // are exposed.
                            child.Parent = group;
                        }

                        modelList.Add(group);
                        modelList.AddRange(subAppointments);
                    }
                }
            }

            return modelList;
        }

        private bool RegistrationHasValidState(ICoreDataObject appointmentRegistrationDataObject)
        {
            var selectionValueListValue = appointmentRegistrationDataObject[FieldNames.EventRegistration.RegistrationState]?.GetValue<ISuggestedValue>();
            // The last possible value of the state list is the one
            // CancelAppointmentRegistrationsAsync writes. A registration whose selected state
            // equals it, or that has no selected state, counts as not registered.
            var invalidState = selectionValueListValue?.PossibleValues?.LastOrDefault();
            var validState = selectionValueListValue?.Values?.FirstOrDefault();

            return validState != null && !validState.Equals(invalidState);
        }

        private void OnItemSelected(IRegisteredAppointmentsSelectorNodeViewModel selectedItem)
        {
            selectedItem?.OnTapped();
            // Raised even though the list instance is unchanged, so bound views re-read the node
            // states after the tap.
            OnPropertyChanged(nameof(Nodes));
        }

        #endregion

        /// <summary>
        /// This triggered by the parent dialog upon a save of it so that all registrations are correctly created, updated and canceled.
        /// </summary>
        public virtual async Task OnAfterRegistrationSavedAsync()
        {
            // Waiting here ensures both dictionaries and the allowed flag are filled before the
            // changes are computed.
            if (_initializeWidgetTask != null)
            {
                await _initializeWidgetTask;
            }

            List<GUID> appointmentGuidsToCreateRegistrations;
            List<ICoreDataObject> appointmentRegistrationsToUpdate;
            List<ICoreDataObject> appointmentRegistrationsToCancel;
            if (_isRegisteringToAppointmentAllowed)
            {
                GetChangesForEventsAllowingAppointmentRegistrations(out appointmentGuidsToCreateRegistrations,
                    out appointmentRegistrationsToUpdate, out appointmentRegistrationsToCancel);
            }
            else
            {
                GetChangesForEventsNotAllowingAppointmentRegistrations(out appointmentGuidsToCreateRegistrations,
                    out appointmentRegistrationsToUpdate, out appointmentRegistrationsToCancel);
            }

            // Creation, update and cancellation run one after another. A failure on one
            // registration is logged and does not stop the rest.
            await ExecuteWithProgressAsync(async () =>
            {
                await CreateNewAppointmentRegistrationsAsync(appointmentGuidsToCreateRegistrations);
                await UpdateAppointmentRegistrationsAsync(appointmentRegistrationsToUpdate);
                await CancelAppointmentRegistrationsAsync(appointmentRegistrationsToCancel);
            });
        }

        private void GetChangesForEventsAllowingAppointmentRegistrations(
            out List<GUID> appointmentGuidsToCreateRegistrations,
            out List<ICoreDataObject> appointmentRegistrationsToUpdate,
            out List<ICoreDataObject> appointmentRegistrationsToCancel)
        {
            appointmentGuidsToCreateRegistrations = new List<GUID>();
            appointmentRegistrationsToUpdate = new List<ICoreDataObject>();
            appointmentRegistrationsToCancel = new List<ICoreDataObject>();
            // Only items the user toggled or that are mandatory are considered. Group header nodes
            // are dropped by the type filter unless they are items themselves.
            foreach (var itemViewModel in Nodes.OfType<RegisteredAppointmentsSelectorItemViewModel>().Where(n =>
                n.CheckedStateChanged || n.Mandatory))
            {
                var isRegistered =
                    _registrationForAppointment.TryGetValue(itemViewModel.AppointmentGuid,
                        out var registration);
                var checkRegistration = itemViewModel.Checked;
                // Mandatory forces registration for standalone items only. Children inside a group
                // follow their checked state alone.
                if (itemViewModel is not RegisteredAppointmentsSelectorGroupItemViewModel)
                {
                    checkRegistration |= itemViewModel.Mandatory;
                }

                // Registered and wanted means update; registered and not wanted means cancel; not
                // registered and wanted means create; otherwise nothing. A mandatory item that is
                // already registered is updated on every save.
                if (isRegistered && checkRegistration)
                {
                    appointmentRegistrationsToUpdate.Add(registration);
                    continue;
                }

                if (isRegistered)
                {
                    appointmentRegistrationsToCancel.Add(registration);
                    continue;
                }

                if (checkRegistration)
                {
                    appointmentGuidsToCreateRegistrations.Add(itemViewModel.AppointmentGuid);
                }
            }
        }

        private void GetChangesForEventsNotAllowingAppointmentRegistrations(
            out List<GUID> appointmentGuidsToCreateRegistrations,
            out List<ICoreDataObject> appointmentRegistrationsToUpdate,
            out List<ICoreDataObject> appointmentRegistrationsToCancel)
        {
            appointmentGuidsToCreateRegistrations = new List<GUID>();
            appointmentRegistrationsToUpdate = new List<ICoreDataObject>();
            appointmentRegistrationsToCancel = new List<ICoreDataObject>();
            // Without the selector, every loaded appointment is covered: existing registrations
            // are updated and the rest are created, whatever is shown.
            foreach (var appointment in _appointments)
            {
                if (_registrationForAppointment.TryGetValue(appointment.Key, out var registration))
                {
                    appointmentRegistrationsToUpdate.Add(registration);
                }
                else
                {
                    appointmentGuidsToCreateRegistrations.Add(appointment.Key);
                }
            }
        }

        private async Task CreateNewAppointmentRegistrationsAsync(List<GUID> appointmentGuidsToCreateRegistrations)
        {
            foreach (var appointmentGuid in appointmentGuidsToCreateRegistrations)
            {
                try
                {
                    // A GUID missing from the appointments dictionary throws here. The catch below
                    // logs it and moves on to the next GUID.
                    var appointmentDataObject = _appointments[appointmentGuid];
                    var newAppointmentRegistrationDataObject = await
                        InitializeAppointmentRegistrationDataObjectAsync(_eventRegistrationCoreDataObject,
                            appointmentDataObject);
                    await _dataObjectRepository.UpdateAsync(newAppointmentRegistrationDataObject);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to create appointment registration", ex);
                }
            }
        }

        private async Task UpdateAppointmentRegistrationsAsync(List<ICoreDataObject> appointmentRegistrationsToUpdate)
        {
            // Appointment registrations are set to the parent registration's first selected state.
            // If the parent has none, no registration is touched.
            var suggestedValue = _eventRegistrationCoreDataObject[FieldNames.EventRegistration.RegistrationState]?.GetValue<ISuggestedValue>();
            var company = suggestedValue?.Values?.FirstOrDefault();
            if (company == null)
            {
                return;
            }

            foreach (var appointmentRegistrationDataObject in appointmentRegistrationsToUpdate)
            {
                try
                {
                    await _backend.SetEventRegistrationState(appointmentRegistrationDataObject.GGUID,
                        company.GetDatabaseValue<string>());
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to create appointment registration", ex);
                }
            }
        }

        private async Task CancelAppointmentRegistrationsAsync(List<ICoreDataObject> appointmentRegistrationsToCancel)
        {
            var suggestedValue =
                _eventRegistrationCoreDataObject[FieldNames.EventRegistration.RegistrationState]?
                    .GetValue<ISuggestedValue>();
            // The last entry of the parent's possible states is used as the cancelled state. If
            // the list is empty or missing, no cancellation is sent.
            var cancelled = suggestedValue?.PossibleValues?.LastOrDefault();
            if (cancelled == null)
            {
                return;
            }

            foreach (var appointmentRegistrationDataObject in appointmentRegistrationsToCancel)
            {
                try
                {
                    await _backend.SetEventRegistrationState(appointmentRegistrationDataObject.GGUID,
                        cancelled.GetDatabaseValue<string>());
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to cancel appointment registration", ex);
                }
            }
        }

        private async Task<ICoreDataObject> InitializeAppointmentRegistrationDataObjectAsync(
            ICoreDataObject eventRegistrationCoreDataObject, ICoreDataObject appointmentCoreDataObject)
        {
            // The new record has the same object type as the parent event registration, since
            // appointment registrations are event registrations too.
            var appointmentRegistrationObject =
                _coreDataObjectFactory.CreateNewForEditing(
                    eventRegistrationCoreDataObject.ObjectType);
            var dataObjectInitializerCollection =
                _dataObjectInitializerFactory.CreateContactInitializers(
                    eventRegistrationCoreDataObject.ObjectType, null);

            // Contact initializers run with default-built parameters before the fields below are
            // set, so the explicit values below replace whatever they fill in.
            var value = new DataObjectInitializationParametersBuilder()
                .Build();
            await dataObjectInitializerCollection.InitializeDataObjectAsync(
                appointmentRegistrationObject, value);

            appointmentRegistrationObject[FieldNames.EventRegistration.RegistrationKeyword]
                .SetValue(appointmentCoreDataObject[FieldNames.Keyword].GetValue<string>());
            // The appointment's GUID goes into EventGuid, the field that
            // GetAppointmentRegistrationForAppointment matches on during the next load.
            appointmentRegistrationObject[FieldNames.EventRegistration.EventGuid]
                .SetValue(appointmentCoreDataObject.GGUID);
            appointmentRegistrationObject[FieldNames.EventRegistration.EventNumber]
                .SetValue(eventRegistrationCoreDataObject[FieldNames.EventRegistration.EventNumber]
                    .GetValue<string>());
            appointmentRegistrationObject[FieldNames.EventRegistration.Start]
                .SetValue(appointmentCoreDataObject[FieldNames.Appointment.Start]
                    .GetValue<DateTime?>());
            appointmentRegistrationObject[FieldNames.EventRegistration.End]
                .SetValue(appointmentCoreDataObject[FieldNames.Appointment.End]
                    .GetValue<DateTime?>());

            var dateTimeFormatOption = appointmentRegistrationObject[FieldNames.EventRegistration.RegistrationDate].Definition?.DateTimeFormatOption;
            // If the field defines a format option, the current time is truncated to it first;
            // otherwise the full current time is stored.
            appointmentRegistrationObject[FieldNames.EventRegistration.RegistrationDate].SetValue(dateTimeFormatOption.HasValue ? DorvaLin.Core.Base.Utils.DateTimeUtils.TruncateToFormat(_dateTimeInfoProvider.Now, dateTimeFormatOption.Value) : _dateTimeInfoProvider.Now);
            var registrationState = appointmentRegistrationObject[FieldNames.EventRegistration.RegistrationState]
                .GetValue<ISuggestedValue>();
            var stateToSetSuggestedValue =
                eventRegistrationCoreDataObject[FieldNames.EventRegistration.RegistrationState]
                    .GetValue<ISuggestedValue>();
            // Copies the parent's first selected state, but only when both that value and the new
            // record's state object exist.
            var company = stateToSetSuggestedValue?.Values?.FirstOrDefault();
            if (company != null && registrationState != null)
            {
                registrationState.Set(company);
            }

            // Takes the entry at index 1 of the parent's possible registration types. When that
            // lookup yields null, the type is left as the initializers set it.
            var participant = _eventRegistrationCoreDataObject[FieldNames.EventRegistration.RegistrationType]
                .GetValue<ISuggestedValue>()?.PossibleValues?.GetByIndex(1);
            if (participant != null)
            {
                appointmentRegistrationObject[FieldNames.EventRegistration.RegistrationType]
                    .GetValue<ISuggestedValue>()?.Set(participant);
            }

            // Links the new record to its appointment through EV_APP_REG. If no such link
            // definition resolves, the link is skipped without an error.
            if (appointmentRegistrationObject.Links.TryResolveAttributedLinkDefinition(
                    appointmentCoreDataObject.ObjectType, "EV_APP_REG", null, null, out var linkDefinition))
            {
                await appointmentRegistrationObject.Links.AddLinkAsync(appointmentCoreDataObject, linkDefinition);
            }

            // The EV_REG_APP_REG link to the parent is what
            // GetAppointmentRegistrationsForEventRegistrationAsync follows, so without it the
            // record would not be found on a later load.
            if (appointmentRegistrationObject.Links.TryResolveAttributedLinkDefinition(
                    eventRegistrationCoreDataObject.ObjectType, "EV_REG_APP_REG", null, null, out var reverseLinkDefinition,
                    CoreLinkDefinitionResolveMethod.Default))
            {
                await appointmentRegistrationObject.Links
                    .AddLinkAsync(eventRegistrationCoreDataObject, reverseLinkDefinition);
            }

            return appointmentRegistrationObject;
        }
    }
}

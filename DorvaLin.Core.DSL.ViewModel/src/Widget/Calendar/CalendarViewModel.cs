/*
 * Runs a calendar widget for appointments. It resolves an initial configuration from form
 * parameters, the server's default calendar view or locally saved settings, and applies it. It
 * also tracks a team filter of permission owners, each paired with a colour entry. Initialize
 * fills id and name lookups of users, groups and resources, which later turn view team filters and
 * record owner names back into permission objects. The TeamPermissionOwners list is shared state:
 * it drives toolbar button visibility, record colouring, the owners a new appointment grants full
 * access to, and the reset performed when the device goes offline.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public partial class CalendarViewModel : CalendarViewModelBase
    {
        #region fields

        private static readonly ILogger Logger = LogManager.Get<CalendarViewModel>();

        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly ISettings _settings;
        private readonly INetworkStateProvider _networkStateProvider;
        private readonly IBackendPermissionHandler _backendPermissionHandler;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly IBackend _backend;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ICoreViewObjectFactory _coreViewObjectFactory;
        private readonly TeamSelectorItemFactory _teamSelectorItemFactory;

        /// <summary>
        /// Lookup from display name to owner, filled by AddPermissionObjects. The comparer ignores
        /// case under the current culture, and a later entry with the same name replaces an earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, IPermissionObject> _permissionOwnersByName =
            new Dictionary<string, IPermissionObject>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Lookup from Oid to owner. It backs TryGetOwner and so resolves both the current user and
        /// the integer team filter entries stored in calendar views.
        /// </summary>
        private readonly Dictionary<int, IPermissionObject> _permissionOwnersById =
            new Dictionary<int, IPermissionObject>();

        /// <summary>
        /// The active team filter, each entry paired with a colour. It is rebuilt only by
        /// SetTeamFilter, and it is read for colouring, for new record permissions and for toolbar
        /// visibility.
        /// </summary>
        internal readonly List<TeamPermissionOwner> TeamPermissionOwners = new List<TeamPermissionOwner>();

        /// <summary>
        /// Holds the Appointment object type if the definition repository knows it. It stays null
        /// otherwise, and HasEditFormForObjectType then reports no edit form.
        /// </summary>
        private ObjectType _mainObjectType;

        /// <summary>
        /// Kept so that UpdateTeamButtonVisibilities can show or hide the reset button after the
        /// toolbar has been built. It is null before InitializeToolbar runs.
        /// </summary>
        private CustomToolbarButtonViewModel _resetTeamButtonViewModel;

        #endregion

        /// <summary>
        /// Serves both as the rounding step for the start of a new record and as its default
        /// length. For example, 10:10 rounds up to 10:30 and the appointment ends at 11:00.
        /// </summary>
        private const int NEW_RECORD_MINUTE_PRECISION_MINUTES = 30;
        
        public override ObjectType MainObjectType => _mainObjectType;
        
        /// <summary>
        /// Set from the applied configuration. When true, changes to the record type filter are
        /// written back to settings in OnObjectTypeFilterChanged.
        /// </summary>
        private bool IsLocalCalendar { get; set; }

        /// <summary>
        /// Seven colours handed out in turn to team members other than the current user. The eighth
        /// such member wraps back to PermissionOwner1.
        /// </summary>
        private static readonly TeamColorEntry[] SingleTeamColorEntries =
        {
            TeamColorEntry.PermissionOwner1,
            TeamColorEntry.PermissionOwner2,
            TeamColorEntry.PermissionOwner3,
            TeamColorEntry.PermissionOwner4,
            TeamColorEntry.PermissionOwner5,
            TeamColorEntry.PermissionOwner6,
            TeamColorEntry.PermissionOwner7
        };

        #region constructors

        public CalendarViewModel(
            ISession session,
            IMainThreadDispatcher mainThreadDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDefinitionRepository definitionRepository,
            IPopupViewModelFactory popupViewModelFactory,
            ICommandHandlerFactory commandHandlerFactory,
            ICalendarDataSourceFactory calendarDataSourceFactory,
            IPermissionOwnerRepository permissionOwnerRepository,
            IDelayedExecutorFactory delayedExecutorFactory,
            IImageProviders imageProviders,
            ISettings settings,
            INetworkStateProvider networkStateProvider,
            IWindowManager windowManager,
            IBackendPermissionHandler backendPermissionHandler,
            IPublicHolidayProvider publicHolidayProvider,
            ICalendarRowHeightProvider rowHeightProvider,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IDateFormatter dateFormatter,
            ICoreDataObjectFactory coreDataObjectFactory,
            IContextItemFactory contextItemFactory,
            INavigationDecisionService navigationDecisionService,
            IBackend backend,
            IServerFeatureSet serverFeatureSet,
            ICoreViewObjectFactory coreViewObjectFactory,
            TeamSelectorItemFactory teamSelectorItemFactory,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(session,
                mainThreadDispatcher,
                dateTimeInfoProvider,
                definitionRepository,
                popupViewModelFactory,
                commandHandlerFactory,
                calendarDataSourceFactory,
                imageProviders,
                windowManager,
                publicHolidayProvider,
                rowHeightProvider,
                radialMenuViewModelFactory,
                dateFormatter,
                scriptEvaluatorFactory)
        {
            // The base class receives its own share of the dependencies, and only the ones this
            // class uses directly are stored here.
            _commandHandlerFactory = commandHandlerFactory;
            _permissionOwnerRepository = permissionOwnerRepository;
            _delayedExecutorFactory = delayedExecutorFactory;
            _settings = settings;
            _networkStateProvider = networkStateProvider;
            _backendPermissionHandler = backendPermissionHandler;
            _coreDataObjectFactory = coreDataObjectFactory;
            _contextItemFactory = contextItemFactory;
            _navigationDecisionService = navigationDecisionService;
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
            _coreViewObjectFactory = coreViewObjectFactory;
            _teamSelectorItemFactory = teamSelectorItemFactory;
        }

        #endregion

        #region properties

        /// <summary>
        /// Each read builds a new command instance around the method.
        /// </summary>
        public ICommand ShowTeamSelectorCommand => new SimpleCommand(ShowTeamSelector);

        public ICommand ResetTeamCommand => new SimpleCommand(ResetTeamFilter);

        #endregion

        #region methods

        public override void Initialize()
        {
            // The main object type must be resolved before base initialization, because
            // MainObjectType is read through the override.
            if (DefinitionRepository.ObjectTypes.TryGetObjectType(ObjectTypeNames.Appointment, out var objectType))
            {
                _mainObjectType = objectType;
            }

            base.Initialize();

            // The owner lookups are filled last. TryGetCurrentUser and view team filters depend on
            // them, so configurations applied later can resolve owners.
            InitializePermissionObjects();
        }

        protected override void InitializeToolbar()
        {
            // The view selector button only appears when the server supports calendar views, and
            // ShowCalendarViewSelectorAsync checks the same flag again.
            if (_serverFeatureSet.CalendarViews.IsAvailable)
            {
                AddToolbarImageButton(Alignment.LEFT, "menu_icon_viewoverflow", ShowCalendarViewSelectorCommand);
            }

            AddToolbarImageButton(Alignment.LEFT, "command_settings", ShowRecordTypeFilterPopupCommand);
            AddToolbarSwitchViewButton();
            AddToolbarImageButton(Alignment.LEFT, "command_calendar_select_date", ShowDatePickerCommand);
            AddToolbarGoToTodayButton();
            // The reset button is the only toolbar button whose visibility changes later, so its
            // view model is kept.
            _resetTeamButtonViewModel = AddToolbarImageButton(Alignment.RIGHT, "command_user_reset", ResetTeamCommand);
            AddToolbarImageButton(Alignment.RIGHT, "command_user_team", ShowTeamSelectorCommand);
            AddToolbarImageButton(Alignment.RIGHT, "command_new", CreateNewRecordCommand);

            // Runs once the reset button exists, so the initial team filter state is reflected
            // immediately.
            UpdateTeamButtonVisibilities();
            UpdateSwitchViewButtonCaption();
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // The task is started before the progress wrapper so that its completion state can be
            // checked synchronously. A configuration that is already available skips the
            // placeholder reset.
            var configurationTask = GetInitialCalendarConfigurationAsync();
            if (!configurationTask.IsCompleted)
            {
                //to prevent the loading of any previous day view mode before the configuration is loaded
                SetViewMode(null);
                // Shows pages around today while the real configuration is still loading.
                RecreateCalendarPagesForDate(GetFirstDayOfCurrentPage(DateTimeInfoProvider.Today));
            }

            await ExecuteWithProgressAsync(async () =>
            {
                var configuration = await configurationTask;
                // The configuration is applied on the main thread because it updates bound
                // properties and recreates pages.
                MainThreadDispatcher.Invoke(() => ApplyCalendarConfiguration(configuration));
            });
        }

        /// <summary>
        /// Copies a configuration onto the widget. Null collections become empty ones, and an empty
        /// team filter then falls back to the current user inside SetTeamFilter. The team filter is
        /// set without a reload, and a missing show date keeps the first date of the current page.
        /// </summary>
        protected void ApplyCalendarConfiguration(CalendarConfiguration configuration)
        {
            IsLocalCalendar = configuration.LocalCalendar;
            Title = !string.IsNullOrEmpty(configuration.Title)
                ? configuration.Title
                : Strings.CalendarTitle;
            SetObjectTypeNameFilter(configuration.ObjectTypeNames ?? Array.Empty<ObjectTypeName>());
            SetTeamFilter(configuration.TeamFilter ?? Enumerable.Empty<IPermissionObject>(), false);
            FirstDateOfSelectedPage = configuration.ShowDate ?? SelectedCalendarPage?.FirstDate;
            ShowPublicHolidays = configuration.ShowPublicHolidays;
            MainThreadDispatcher.Invoke(() => SetViewMode(configuration.ViewMode));
        }

        /// <summary>
        /// Chooses the starting configuration in this order: a CalendarFormParameter on the owner
        /// form, then the server's default view, then a local configuration built from saved
        /// settings.
        /// </summary>
        private async Task<CalendarConfiguration> GetInitialCalendarConfigurationAsync()
        {
            var calendarParameter = OwnerForm.Parameters?.GetParameter<CalendarFormParameter>();
            if (calendarParameter != null)
            {
                return await CreateCalendarConfigurationFromParametersAsync(calendarParameter);
            }

            return await GetDefaultCalendarViewConfigurationAsync() ?? CreateLocalCalendarConfiguration();
        }

        /// <summary>
        /// Builds a configuration from form parameters by one of three routes: a custom
        /// configuration action, a server view named by ViewGuid, or a local fallback. The view
        /// route is used only when the server supports calendar views. Any exception while loading
        /// it discards the builder, so the local fallback is used instead of failing.
        /// </summary>
        private async Task<CalendarConfiguration> CreateCalendarConfigurationFromParametersAsync(CalendarFormParameter calendarParameter)
        {
            CalendarConfiguration.Builder builder = null;
            if (calendarParameter.CustomCalendarConfigurationAction != null)
            {
                builder = new CalendarConfiguration.Builder(Strings.CalendarTitle);
                calendarParameter.CustomCalendarConfigurationAction(builder);
            }
            else if (calendarParameter.ViewGuid != null && _serverFeatureSet.CalendarViews.IsAvailable)
            {
                try
                {
                    var view = await _backend.GetCalendarViewObject(calendarParameter.ViewGuid);
                    builder = await CreateCalendarConfigurationBuilderFromViewAsync(view);
                    if (calendarParameter.PermissionOwnerGuids != null)
                    {
                        // Parameter owners replace the view's own team filter rather than adding
                        // to it.
                        builder.ClearPermissions().AddPermissions(await GetPermissionOwnersAsync(calendarParameter.PermissionOwnerGuids));
                    }

                    if (calendarParameter.InitialDate.HasValue)
                    {
                        builder.SetShowDate(calendarParameter.InitialDate);
                    }
                }
                catch
                {
                    builder = null;
                }
            }

            if (builder == null)
            {
                builder = new CalendarConfiguration.Builder(Strings.CalendarTitle);

                // The local fallback is marked local, so later record type filter changes are
                // saved. A null PermissionOwnerGuids gives an empty team that SetTeamFilter turns
                // into the current user.
                builder
                    .SetIsLocal(true)
                    .AddPermissions(await GetPermissionOwnersAsync(calendarParameter.PermissionOwnerGuids))
                    .AddObjectTypeNames(GetDefaultObjectTypeNameSelection())
                    .SetShowPublicHolidays(_settings.CalendarRecordTypeShowPublicHolidays.Value)
                    .SetShowDate(calendarParameter.InitialDate);
            }

            return builder.Build();
        }

        /// <summary>
        /// Returns null when the server lacks calendar views, when no default is found, or when
        /// loading throws. A thrown error is logged, and in each case the caller falls back to a
        /// local configuration.
        /// </summary>
        private async Task<CalendarConfiguration> GetDefaultCalendarViewConfigurationAsync()
        {
            if (!_serverFeatureSet.CalendarViews.IsAvailable)
            {
                return null;
            }

            try
            {
                CalendarConfiguration configuration = null;
                await ExecuteWithProgressAsync(async () =>
                {
                    // A parseable default view GUID in the session settings takes precedence over
                    // the server's user-default flag.
                    if (!string.IsNullOrEmpty(Session.Settings.Activities?.DefaultCalendarViewGuid) &&
                            GUID.TryParse(Session.Settings.Activities.DefaultCalendarViewGuid, out var viewGuid))
                        {
                        var view = await _backend.GetCalendarViewObject(viewGuid);
                        configuration = await CreateCalendarConfigurationFromViewAsync(view);
                    }
                    else
                    {
                        var views = await _backend.GetCalendarViewList();
                        // Takes the first view in server order whose UserDefault field is true. A
                        // missing or null flag counts as false.
                        var view = views?.Objects?.FirstOrDefault(calendarView => calendarView.GetField<bool?>(FieldNames.ViewObject.UserDefault) ?? false);
                        if (view != null)
                        {
                            configuration = await CreateCalendarConfigurationFromViewAsync(view);
                        }
                    }
                });
                return configuration;
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to load default calendar view", exception);
            }

            return null;
        }

        /// <summary>
        /// Builds the configuration used when no parameter or server view applies. It has no team
        /// filter, so the current user becomes the team, and it is local, so record type changes
        /// persist.
        /// </summary>
        private CalendarConfiguration CreateLocalCalendarConfiguration()
        {
            var builder = new CalendarConfiguration.Builder(Strings.CalendarTitle);

            builder
                .SetIsLocal(true)
                .AddObjectTypeNames(GetDefaultObjectTypeNameSelection())
                .SetShowPublicHolidays(_settings.CalendarRecordTypeShowPublicHolidays.Value);

            return builder.Build();
        }

        private IEnumerable<ObjectTypeName> GetDefaultObjectTypeNameSelection()
        {
            // Uses the saved record type selection when one exists. Otherwise it uses every
            // available type except phone calls.
            return _settings.CalendarRecordTypeFilterSettings.Value ??
                   GetAvailableObjectTypeNames().Where(objectTypeName => objectTypeName != ObjectTypeNames.PhoneCall);
        }

        /// <summary>
        /// A null GUID list yields no owners instead of a repository call.
        /// </summary>
        private async Task<IEnumerable<IPermissionObject>> GetPermissionOwnersAsync(IEnumerable<GUID> permissionOwnerGuids)
        {
            if (permissionOwnerGuids == null)
            {
                return Enumerable.Empty<IPermissionObject>();
            }

            return await _permissionOwnerRepository.GetAssociatedPermissionObjects(permissionOwnerGuids);
        }

        /// <summary>
        /// Projects the team filter to bare permission objects. New record permissions read this
        /// list through GetPermissionOwnerGuidsForNewRecord.
        /// </summary>
        protected override IReadOnlyCollection<IPermissionObject> GetPermissionOwners()
        {
            return TeamPermissionOwners.Select(owner => owner.PermissionObject).ToArray();
        }

        /// <summary>
        /// Calls the loader and uses its result only if the returned task has already run to
        /// completion. A pending or faulted task yields an empty sequence, so this never waits.
        /// </summary>
        private IEnumerable<T> GetPermissionObjects<T>(Func<Task<IEnumerable<T>>> getPermissionObjectsFunc) where T : IPermissionObject
        {
            var radioUnitsTask = getPermissionObjectsFunc();

            return radioUnitsTask.Status != TaskStatus.RanToCompletion
                ? Enumerable.Empty<T>()
                : radioUnitsTask.Result;

        }

        /// <summary>
        /// Fills the owner lookups with the users, groups and resources already at hand.
        /// </summary>
        private void InitializePermissionObjects()
        {
            // Users are added first, then groups, then resources. A later group or resource with
            // the same id or display name replaces the earlier entry.
            AddPermissionObjects(GetPermissionObjects(_permissionOwnerRepository.GetAllUsers));
            AddPermissionObjects(GetPermissionObjects(_permissionOwnerRepository.GetAllGroups));
            AddPermissionObjects(GetPermissionObjects(_permissionOwnerRepository.GetAllResources));
        }

        /// <summary>
        /// Indexes each object by Oid and by display name, overwriting entries that already exist
        /// for the same key.
        /// </summary>
        private void AddPermissionObjects<T>(IEnumerable<T> permissionObjects) where T : IPermissionObject
        {
            foreach (var permissionObject in permissionObjects)
            {
                _permissionOwnersById[permissionObject.Oid] = permissionObject;
                _permissionOwnersByName[permissionObject.DisplayName] = permissionObject;
            }
        }

        private bool TryGetCurrentUser(out IPermissionObject currentUser)
        {
            currentUser = null;
            // Finds the session owner only if that owner was loaded into the id lookup.
            return TryGetOwner(Session.Owner.Oid, out currentUser);
        }

        private bool TryGetOwner(int id, out IPermissionObject permissionObject)
        {
            return _permissionOwnersById.TryGetValue(id, out permissionObject);
        }

        /// <summary>
        /// The reset button is hidden when the team is empty or consists solely of the session
        /// owner, since resetting would change nothing. It is shown for any other team.
        /// </summary>
        private void UpdateTeamButtonVisibilities()
        {
            if (_resetTeamButtonViewModel == null)
            {
                return;
            }

            if (TeamPermissionOwners.Count == 0)
            {
                _resetTeamButtonViewModel.Visibility = false;
                return;
            }

            var isRestricted = TeamPermissionOwners.Count == 1 && TeamPermissionOwners.First().PermissionObject?.Oid == Session.Owner.Oid;
            _resetTeamButtonViewModel.Visibility = !isRestricted;
        }

        /// <summary>
        /// Opens the team selector popup only with a network connection, and otherwise shows an
        /// error dialog. OK applies the selection and reloads pages, while the close button
        /// discards it.
        /// </summary>
        private void ShowTeamSelector()
        {
            if (!_networkStateProvider.NetworkConnectionAvailable)
            {
                WindowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return;
            }

            var teamSelectorViewModel = CreateTeamSelector();

            var popupButtonViewModels = new List<DialogPopupButton>
            {
                new DialogPopupActionButton(Strings.DialogOkButtonText,
                    DialogPopupButtonType.Positive,
                    () => ApplySelectedTeamFromTeamSelector(teamSelectorViewModel),
                    PopupClosingStrategy.CloseAfterAction),
                new DialogPopupCloseButton()
            };

            var popupViewModel = CreateSelectorPopup(teamSelectorViewModel, popupButtonViewModels);
            WindowManager.ShowPopup(popupViewModel);
        }

        private void ApplySelectedTeamFromTeamSelector(TeamSelectorViewModel teamSelectorViewModel)
        {
            SetTeamFilter(teamSelectorViewModel.SelectedTeam, true);
        }

        /// <summary>
        /// An empty team makes SetTeamFilter fall back to the current user, and the pages reload.
        /// </summary>
        private void ResetTeamFilter()
        {
            SetTeamFilter(Enumerable.Empty<IPermissionObject>(), true);
        }

        /// <summary>
        /// Public entry point that always reloads the pages after setting the team.
        /// </summary>
        public virtual void SetTeamFilter(IEnumerable<IPermissionObject> participants)
        {
            SetTeamFilter(participants, true);
        }

        private void SetTeamFilter(IEnumerable<IPermissionObject> participants, bool shouldReload)
        {
            SetTeamFilter(ConvertToTeamPermissionOwner(participants), shouldReload);
        }

        /// <summary>
        /// Replaces the whole team filter, then refreshes the reset button and reloads pages if
        /// requested. The reload is dispatched to the main thread. The current user fallback
        /// applies only when they can be found in the id lookup, and otherwise the team stays
        /// empty.
        /// </summary>
        internal void SetTeamFilter(IEnumerable<TeamPermissionOwner> participants, bool shouldReload)
        {
            TeamPermissionOwners.Clear();
            TeamPermissionOwners.AddRange(participants);
            if (!TeamPermissionOwners.Any() && TryGetCurrentUser(out var currentUser)) //if there is no filter, go back to current user
            {
                TeamPermissionOwners.AddRange(ConvertToTeamPermissionOwner(currentUser.Yield()));
            }

            UpdateTeamButtonVisibilities();
            if (shouldReload)
            {
                MainThreadDispatcher.Invoke(ReloadPages);
            }
        }

        /// <summary>
        /// Pairs each owner with a colour, lazily. The session owner always gets CurrentUser, and
        /// the others cycle through the seven single-team colours, skipping the session owner in
        /// the count. For example, [self, A, B] gives CurrentUser, PermissionOwner1 and
        /// PermissionOwner2.
        /// </summary>
        private IEnumerable<TeamPermissionOwner> ConvertToTeamPermissionOwner(IEnumerable<IPermissionObject> permissions)
        {

            var singleTeamIndex = 0;
            foreach (var permission in permissions)
            {
                yield return
                    new TeamPermissionOwner(permission,
                        Session.Owner.Guid.Equals(permission.GGUID)
                            ? TeamColorEntry.CurrentUser
                            : SingleTeamColorEntries[singleTeamIndex++%SingleTeamColorEntries.Length]);
            }
        }

        private TeamSelectorViewModel CreateTeamSelector()
        {
            // The selector receives the live team list as its starting selection.
            return new TeamSelectorViewModel(MainThreadDispatcher, _permissionOwnerRepository, Session, _delayedExecutorFactory, _teamSelectorItemFactory, TeamPermissionOwners, ObjectTypeNames.Appointment);
        }

        /// <summary>
        /// Wraps a selector widget in a popup with fixed rather than content-driven sizing, half
        /// the window wide, using the record background colour.
        /// </summary>
        private PopupViewModel CreateSelectorPopup(WidgetViewModel selectorViewModel, IEnumerable<DialogPopupButton> popupButtonViewModels)
        {
            var popupViewModel = PopupViewModelFactory.CreateFromWidget(
                selectorViewModel,
                new BaseWidgetDefinition(),
                Strings.CalendarColleagueSelectorTitle,
                popupButtonViewModels);

            popupViewModel.AutoWidth = false;
            popupViewModel.AutoHeight = false;
            popupViewModel.WidthRatio = 0.5f;
            popupViewModel.BackgroundColor = Colors.FormRecordBackground;
            return popupViewModel;
        }

        public ICommand ShowCalendarViewSelectorCommand => new AsyncCommand(ShowCalendarViewSelectorAsync);

        /// <summary>
        /// Shows the view list only if the server supports views and at least one item was
        /// returned. Load errors already show their own dialog and yield an empty list, so no popup
        /// follows.
        /// </summary>
        private async Task ShowCalendarViewSelectorAsync()
        {
            if (!_serverFeatureSet.CalendarViews.IsAvailable)
            {
                return;
            }

            var viewSelectorItems = await GetCalendarViewSelectorItemsAsync();

            if (viewSelectorItems.Any())
            {
                var commandListViewModel = new CommandListViewModel(viewSelectorItems);
                var popupViewModel = PopupViewModelFactory.CreateFromWidget(commandListViewModel, null, Strings.CalendarViewSelectorTitle, new[] { new DialogPopupCloseButton() });
                WindowManager.ShowPopup(popupViewModel);
            }
        }

        /// <summary>
        /// Loads the server's calendar views and orders them with CalendarViewComparer. Each view
        /// becomes a command item that applies it when chosen. A missing list gives an empty
        /// result, and connection and backend errors are shown as dialogs.
        /// </summary>
        private async Task<IReadOnlyCollection<CalendarViewCommandItem>> GetCalendarViewSelectorItemsAsync()
        {
            try
            {
                IViewObjectList views = null;
                await ExecuteWithProgressAsync(async () =>
                {
                    views = await _backend.GetCalendarViewList();
                });

                var calendarViewObjects = views?.Objects;
                if (calendarViewObjects == null)
                {
                    return Array.Empty<CalendarViewCommandItem>();
                }

                var comparer = new CalendarViewComparer(Session, DefinitionRepository.Configuration.KeepServerOrderOfViews);
                return calendarViewObjects
                    .OrderBy(viewObject => viewObject, comparer)
                    .Select(viewObject => new CalendarViewCommandItem(viewObject, OnCalendarViewSelected))
                    .ToArray();
            }
            catch (NoConnectionException)
            {
                WindowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return Array.Empty<CalendarViewCommandItem>();
            }
            catch (BackendException)
            {
                WindowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return Array.Empty<CalendarViewCommandItem>();
            }
        }

        /// <summary>
        /// Orders calendar views with defaults first. The user-default flag or a match with the
        /// session's default view GUID gives a key of -1, and other views get 0. Ties are broken by
        /// view name, ignoring case, unless the server order must be kept.
        /// </summary>
        private class CalendarViewComparer : IComparer<IViewObject>
        {
            private readonly ISession _session;
            private readonly bool _keepOrderOfServerViews;

            public CalendarViewComparer(ISession session, bool keepOrderOfServerViews)
            {
                _session = session;
                _keepOrderOfServerViews = keepOrderOfServerViews;
            }

            public int Compare(IViewObject left, IViewObject right)
            {
                if (left == null || right == null)
                {
                    return 0;
                }

                var typeSortKeyDifference = Comparer<int>.Default.Compare(GetTypeSortKey(left), GetTypeSortKey(right));

                if (typeSortKeyDifference != 0)
                {
                    return typeSortKeyDifference;
                }

                if (_keepOrderOfServerViews)
                {
                    // Returning 0 keeps the server order, because LINQ OrderBy is a stable sort.
                    return 0;
                }

                // A missing view name compares as an empty string, so unnamed views sort before
                // named ones within a group.
                return StringComparer.CurrentCultureIgnoreCase.Compare(left.GetField<string>(FieldNames.ViewObject.ViewName) ?? string.Empty, right.GetField<string>(FieldNames.ViewObject.ViewName) ?? string.Empty);
            }

            private int GetTypeSortKey(IViewObject view)
            {
                if (view == null)
                {
                    return 0;
                }

                if (view.GetField<bool?>(FieldNames.ViewObject.UserDefault) ?? false)
                {
                    return -1;
                }

                if (view.GGUID == _session.Settings.Activities?.DefaultCalendarViewGuid)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Holds the settings to apply to the widget. Values are set only through Builder, and the
        /// team filter and type names are null when nothing was added.
        /// </summary>
        protected class CalendarConfiguration
        {
            public string Title { get; private set; }

            public IReadOnlyCollection<IPermissionObject> TeamFilter { get; private set; }
            
            public IReadOnlyCollection<ObjectTypeName> ObjectTypeNames { get; private set; }

            public CalendarViewMode? ViewMode { get; private set; }

            public DateTime? ShowDate { get; private set; }

            public bool LocalCalendar { get; private set; }
            
            public bool ShowPublicHolidays { get; private set; }

            /// <summary>
            /// Collects configuration values fluently. The collections are created on the first
            /// valid add, null items are ignored, and an item already present, by equality, is not
            /// added again.
            /// </summary>
            public class Builder : ICalendarConfigurator
            {
                private readonly string _title;
                private List<IPermissionObject> _teamFilter;
                private List<ObjectTypeName> _objectTypeNames;
                private CalendarViewMode? _viewMode;
                private DateTime? _showDate;
                private bool _localCalendar;
                private bool _showPublicHolidays;

                public Builder(string title)
                {
                    _title = title;
                }

                public ICalendarConfigurator AddPermissions(IEnumerable<IPermissionObject> permissions)
                {
                    if (permissions == null)
                    {
                        return this;
                    }

                    foreach (var permission in permissions)
                    {
                        AddPermission(permission);
                    }

                    return this;
                }

                public ICalendarConfigurator AddPermission(IPermissionObject permission)
                {
                    if (permission == null)
                    {
                        return this;
                    }

                    if (_teamFilter == null)
                    {
                        _teamFilter = new List<IPermissionObject>();
                    }

                    if (!_teamFilter.Contains(permission))
                    {
                        _teamFilter.Add(permission);
                    }

                    return this;
                }

                public ICalendarConfigurator ClearPermissions()
                {
                    // Resets the team list to null, so a following AddPermissions starts over.
                    // Build then returns a null team filter if nothing is added.
                    _teamFilter = null;
                    return this;
                }

                public ICalendarConfigurator AddObjectTypeNames(IEnumerable<ObjectTypeName> objectTypeNames)
                {
                    if (objectTypeNames == null)
                    {
                        return this;
                    }

                    foreach (var objectTypeName in objectTypeNames)
                    {
                        AddObjectTypeName(objectTypeName);
                    }

                    return this;
                }

                public ICalendarConfigurator AddObjectTypeName(ObjectTypeName objectTypeName)
                {
                    if (objectTypeName == null)
                    {
                        return this;
                    }

                    if (_objectTypeNames == null)
                    {
                        _objectTypeNames = new List<ObjectTypeName>();
                    }

                    if (!_objectTypeNames.Contains(objectTypeName))
                    {
                        _objectTypeNames.Add(objectTypeName);
                    }

                    return this;
                }

                public ICalendarConfigurator SetViewMode(CalendarViewMode? viewMode)
                {
                    _viewMode = viewMode;
                    return this;
                }

                public ICalendarConfigurator SetShowDate(DateTime? showDate)
                {
                    _showDate = showDate;
                    return this;
                }

                public ICalendarConfigurator SetIsLocal(bool isLocal)
                {
                    _localCalendar = isLocal;
                    return this;
                }

                public ICalendarConfigurator SetShowPublicHolidays(bool showPublicHolidays)
                {
                    _showPublicHolidays = showPublicHolidays;
                    return this;
                }

                /// <summary>
                /// Hands the builder's lists to the configuration without copying them.
                /// </summary>
                public CalendarConfiguration Build()
                {
                    return new CalendarConfiguration
                    {
                        Title = _title,
                        TeamFilter = _teamFilter,
                        ObjectTypeNames = _objectTypeNames,
                        ViewMode = _viewMode,
                        ShowDate = _showDate,
                        LocalCalendar = _localCalendar,
                        ShowPublicHolidays = _showPublicHolidays
                    };
                }
            }
        }

        /// <summary>
        /// Applies a view chosen in the selector. Any failure while building or applying it shows a
        /// generic error dialog and is logged, and the current configuration is left in place.
        /// </summary>
        private async Task OnCalendarViewSelected(IViewObject calendarView)
        {
            try
            {
                var configuration = await CreateCalendarConfigurationFromViewAsync(calendarView);
                if (configuration != null)
                {
                    ApplyCalendarConfiguration(configuration);
                }
            }
            catch (Exception exception)
            {
                WindowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                Logger.Error("Failed to apply selected calendar view", exception);
            }
        }

        private async Task<CalendarConfiguration> CreateCalendarConfigurationFromViewAsync(IViewObject view)
        {
            var builder = await CreateCalendarConfigurationBuilderFromViewAsync(view);
            return builder.Build();
        }

        /// <summary>
        /// Turns a server view into a builder. The title is the view name or the default calendar
        /// title, and the view mode and team filter are read from fields. Each type to show either
        /// switches on public holidays, via the PUBLIC-HOLIDAY token compared case-insensitively,
        /// or adds a known object type. Unknown types are skipped.
        /// </summary>
        private async Task<CalendarConfiguration.Builder> CreateCalendarConfigurationBuilderFromViewAsync(IViewObject view)
        {
            var coreView = await _coreViewObjectFactory.CreateAsync(view);
            var builder = new CalendarConfiguration.Builder(string.IsNullOrEmpty(coreView.ViewName) ? Strings.CalendarTitle : coreView.ViewName);
            builder
                .SetViewMode(GetViewMode(coreView))
                .AddPermissions(GetTeamFilterPermissionObjects(coreView));
            foreach (var typeToShow in GetTypesToShow(coreView))
            {
                if ("PUBLIC-HOLIDAY".Equals(typeToShow, StringComparison.OrdinalIgnoreCase))
                {
                    builder.SetShowPublicHolidays(true);
                }
                else if (DefinitionRepository.ObjectTypes.TryGetObjectType(typeToShow, out var objectType))
                {
                    builder.AddObjectTypeName(objectType.Name);
                }
            }

            return builder;
        }

        /// <summary>
        /// A missing view mode field gives null.
        /// </summary>
        private static CalendarViewMode? GetViewMode(ICoreViewObject coreView)
        {
            var viewMode = coreView.GetField<string>(FieldNames.ViewObject.ViewMode);
            return viewMode?.ToEnumValue<CalendarViewMode?>();
        }

        /// <summary>
        /// Keeps only integer entries of the view's team filter and resolves them through the id
        /// lookup, dropping ids that were not loaded. A missing field gives null, which
        /// AddPermissions ignores.
        /// </summary>
        private IEnumerable<IPermissionObject> GetTeamFilterPermissionObjects(ICoreViewObject coreView)
        {
            var teamFilterValue = coreView.GetField<ArrayFieldValueList>(FieldNames.ViewObject.TeamFilter);
            return teamFilterValue?.OfType<int>().SelectByTry<int, IPermissionObject>(TryGetOwner);
        }

        /// <summary>
        /// Each entry is either a plain string or a dictionary whose "type" key holds a string. Any
        /// other entry is skipped.
        /// </summary>
        private static IEnumerable<string> GetTypesToShow(ICoreViewObject coreView)
        {
            var typesToShow = coreView.GetField<ArrayFieldValueList>(FieldNames.ViewObject.TypesToShow);
            if (typesToShow == null)
            {
                yield break;
            }
            foreach (var type in typesToShow)
            {
                if (type is string typeString)
                {
                    yield return typeString;
                    continue;
                }
                if (type is DictionaryFieldValue dictionaryFieldValue
                && dictionaryFieldValue.TryGetValue("type", out object dictionaryTypeValue)
                && dictionaryTypeValue is string dictionaryTypeString)
                {
                    yield return dictionaryTypeString;
                }
            }
        }

        /// <summary>
        /// Only a local calendar saves the new type selection and holiday flag to settings. A
        /// server view's filter changes stay in memory.
        /// </summary>
        protected override void OnObjectTypeFilterChanged(IReadOnlyCollection<ObjectTypeName> selectedObjectTypeNames, bool showPublicHolidays)
        {
            base.OnObjectTypeFilterChanged(selectedObjectTypeNames, showPublicHolidays);

            if (IsLocalCalendar)
            {
                _settings.CalendarRecordTypeFilterSettings.Value = selectedObjectTypeNames;
                _settings.CalendarRecordTypeShowPublicHolidays.Value = ShowPublicHolidays;
            }
        }

        /// <summary>
        /// Team colours apply only when some team member has a colour entry. Otherwise every record
        /// gets the default colours.
        /// </summary>
        protected override DrawableItemColors GetDrawableItemColor(DrawableRecordBase drawableRecord)
        {
            return HasTeamPermissionOwnersWithColors() ? DetermineDrawableItemColorByTeam(drawableRecord) : CalendarColorRepository.GetDefaultDrawableItemColors();
        }

        private bool HasTeamPermissionOwnersWithColors()
        {
            return TeamPermissionOwners.Any(owner => owner.TeamColorEntry.HasValue);
        }

        /// <summary>
        /// With a single team member, every record takes that member's colour without parsing the
        /// record's owner.
        /// </summary>
        private DrawableItemColors DetermineDrawableItemColorByTeam(DrawableRecordBase drawableRecord)
        {
            var colorEntry = TeamPermissionOwners.Count == 1
                ? TeamPermissionOwners.First().TeamColorEntry.GetValueOrDefault()
                : DetermineDrawableItemTeamColorEntry(drawableRecord);
            return CalendarColorRepository.GetDrawableItemColors(colorEntry);
        }

        /// <summary>
        /// Records without an owner name are drawn in the Common colour.
        /// </summary>
        private TeamColorEntry DetermineDrawableItemTeamColorEntry(DrawableRecordBase drawableRecord)
        {
            if (string.IsNullOrEmpty(drawableRecord.OwnerName))
            {
                return TeamColorEntry.Common;
            }

            var ownerOidSet = GetOidsFromOwnerName(drawableRecord.OwnerName);
            return GetTeamColorEntryForOwnerOids(ownerOidSet);
        }

        /// <summary>
        /// An owner name wrapped in parentheses is treated as a comma-separated list of names, and
        /// anything else as a single name. Names that cannot be resolved are left out of the set.
        /// </summary>
        private HashSet<int> GetOidsFromOwnerName(string ownerName)
        {
            var ownerOidSet = new HashSet<int>();
            if (ownerName.StartsWith("(", StringComparison.Ordinal) && ownerName.EndsWith(")", StringComparison.Ordinal))
            {
                FillOidsFromMultipleOwnerNames(ownerName, ownerOidSet);
            }
            else
            {
                FillOidFromSingleOwnerName(ownerName, ownerOidSet);
            }

            return ownerOidSet;
        }

        /// <summary>
        /// Gives a record the colour of the one team member who owns it. Two or more coloured team
        /// owners, or none, give Common. For example, with team OIDs 5 and 9, an owner set {5}
        /// gives 5's colour, while {5, 9} gives Common.
        /// </summary>
        private TeamColorEntry GetTeamColorEntryForOwnerOids(HashSet<int> ownerOidSet)
        {
            TeamColorEntry? rowColorEntry = null;
            foreach (var permissionOwner in TeamPermissionOwners)
            {
                if (!permissionOwner.TeamColorEntry.HasValue || !ownerOidSet.Contains(permissionOwner.PermissionObject.Oid))
                {
                    continue;
                }

                if (rowColorEntry == null)
                {
                    rowColorEntry = permissionOwner.TeamColorEntry.Value;
                }
                else
                {
                    rowColorEntry = TeamColorEntry.Common;
                    break;
                }
            }

            return rowColorEntry ?? TeamColorEntry.Common;
        }

        private void FillOidsFromMultipleOwnerNames(string ownerName, HashSet<int> ownerOidSet)
        {
            // Strips the outer parentheses, then splits on commas, drops empty pieces and trims
            // each name. For example, "(A, B,)" gives A and B.
            var namesInBrackets = ownerName.Substring(1, ownerName.Length - 2);
            var names = namesInBrackets.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(name => name.Trim());
            foreach (var name in names)
            {
                FillOidFromSingleOwnerName(name, ownerOidSet);
            }
        }

        private void FillOidFromSingleOwnerName(string ownerName, HashSet<int> ownerOidSet)
        {
            // The lowercased name still matches because the lookup compares without case.
            if (_permissionOwnersByName.TryGetValue(ownerName.ToLowerInvariant(), out var permissionObject))
            {
                ownerOidSet.Add(permissionObject.Oid);
            }
        }

        /// <summary>
        /// Opens the selected record only if the definition has an open action. The current page's
        /// records are passed along with the selection.
        /// </summary>
        protected override void OnRecordSelected(ICoreDataObject selectedDataObject)
        {
            if (selectedDataObject == null
                || Definition?.OpenRecordAction == null)
            {
                return;
            }

            var massData = SelectedCalendarPage?.MassData?.Objects;
            var massDataContext = new DataObjectWithCustomMassDataContextItem(massData ?? Enumerable.Empty<ICoreDataObject>(), selectedDataObject);
            MainThreadDispatcher.Invoke(() =>
            {
                // Navigation runs on the main thread and is skipped if the widget has no owner
                // form.
                OwnerForm?.Navigate(Definition.OpenRecordAction, massDataContext);
            });
        }

        /// <summary>
        /// Record selection always counts as navigation in this widget.
        /// </summary>
        protected override bool NavigatesToRecord(ICoreDataObject selectedDataObject)
        {
            return true;
        }

        protected override async Task CreateNewRecordAsync()
        {
            // The week view containing today uses today's date, and otherwise the first date of
            // the selected page. The time of day is taken from now in both cases.
            var calendarDateLastDraggedLocal = FirstDateOfSelectedPage ?? DateTimeInfoProvider.Today;
            var rangeContainsNow = IsWeeklyView && IsDayInCurrentWeek(calendarDateLastDraggedLocal);
            var selectedDateTimeLocal = rangeContainsNow ? DateTimeInfoProvider.Today : calendarDateLastDraggedLocal;

            // start is the current time of day on the selected date, rounded up to the next half hour
            var dateTimeSelectedLocal = selectedDateTimeLocal.Date;
            // For example, at 14:05 the start becomes 14:30 on the chosen date.
            var start = DateTimeUtils.Ceil(dateTimeSelectedLocal.Add(DateTimeInfoProvider.TimeOfDay), TimeSpan.FromMinutes(NEW_RECORD_MINUTE_PRECISION_MINUTES));
            await OnDateDoubleTappedAsync(start, false);
        }

        /// <summary>
        /// Builds a new appointment. A whole-day entry runs from midnight to the next midnight, and
        /// a timed entry lasts 30 minutes from the given start. Each team owner, or the session
        /// owner if the team is empty, gets full access with the default appointment role. The
        /// create command runs only if it is executable and an edit form exists, and otherwise a
        /// hint dialog names the object type.
        /// </summary>
        protected override async Task OnDateDoubleTappedAsync(DateTime startTime, bool wholeDay)
        {
            var start = wholeDay ? startTime.Date : startTime;
            var end = wholeDay ? start.AddDays(1d) : start.AddMinutes(NEW_RECORD_MINUTE_PRECISION_MINUTES);

            var initializationParameters = new DataObjectInitializationParametersBuilder()
                .SetFieldValue(FieldNames.Appointment.Start, start)
                .SetFieldValue(FieldNames.Appointment.End, end)
                .SetFieldValue(FieldNames.Appointment.WholeDay, wholeDay);

            var defaultRole = _backendPermissionHandler.GetDefaultRole(ObjectTypeNames.Appointment);
            foreach (var permissionOwnerGuid in GetPermissionOwnerGuidsForNewRecord())
            {
                initializationParameters.AddPermissionEntry(permissionOwnerGuid, defaultRole.Id, CoreDirectPermissionLevelType.FullAccess);
            }

            var newCommandHandler = _commandHandlerFactory.Create<NewCommandParameters>("smartdesign.base.new",
                executionContext:
                new FormCommandExecutionContext(OwnerForm, this),
                parametersOverride: parameters =>
                {
                    parameters.ObjectTypeToCreate = MainObjectType;
                    parameters.InitializationParameters = initializationParameters.Build();
                });
            try
            {
                if (newCommandHandler.CanExecute() ==
                    CommandCanExecuteState.NotExecutable ||
                    !HasEditFormForObjectType(MainObjectType))
                {
                    // The hint uses the singular display name when the definition exists, and
                    // otherwise the raw type name.
                    var objectTypeName = DefinitionRepository.ObjectTypes.TryGetObjectTypeDefinition(MainObjectType, out var objectTypeDefinition) ? objectTypeDefinition.DisplayNameSingular : (string)MainObjectType?.Name;
                    var dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle,
                            string.Format(Strings.ErrorMessageNoMatchingTransitionFoundForEdit,
                                objectTypeName))
                        .WithPositiveAction(Strings.DialogOkButtonText)
                        .Build();
                    WindowManager.ShowDialog(dialog);

                }
                else
                {
                    await newCommandHandler.ExecuteAsync();
                }
            }
            finally
            {
                // The handler is unloaded on every path, including when execution throws.
                newCommandHandler.Unload();
            }
        }

        /// <summary>
        /// Asks the navigation service whether an OpenRecord intent would find a target for an
        /// empty partial record of this type. A null type means no form.
        /// </summary>
        private bool HasEditFormForObjectType(ObjectType objectType)
        {
            if (objectType == null)
            {
                return false;
            }
            var dataObject = new DataObject(objectType.Name);
            var coreDataObject = _coreDataObjectFactory.CreatePartial(dataObject);
            var dataObjectContext = _contextItemFactory.CreateDataObjectContextItem(coreDataObject);

            return _navigationDecisionService.HasNavigationTarget(OwnerForm, new IntentProperty("smartdesign.base.OpenRecord"), dataObjectContext);
        }

        private IEnumerable<GUID> GetPermissionOwnerGuidsForNewRecord()
        {
            var permissionOwners = GetPermissionOwners();
            // Falls back to the session owner so that a new record always has at least one
            // permission entry.
            return permissionOwners.Any() ? permissionOwners.Select(owner => owner.GGUID) : new[] { Session.Owner.Guid };
        }

        protected override void OnSelectedPageChanged()
        {
            // Offline, the calendar is reduced to what works without a connection before the base
            // class handles the page change.
            if (!_networkStateProvider.NetworkConnectionAvailable)
            {
                ResetToOfflineCapableCalendar();
            }

            base.OnSelectedPageChanged();
        }

        /// <summary>
        /// Resets the title. A team other than exactly the session owner is cleared, which reloads
        /// pages with the current user as the team, and a dialog explains that team calendars are
        /// unavailable offline.
        /// </summary>
        private void ResetToOfflineCapableCalendar()
        {
            Title = Strings.CalendarTitle;
            if (TeamPermissionOwners.Count != 1 || !Session.Owner.Guid.Equals(TeamPermissionOwners[0].PermissionObject.GGUID))
            {
                ResetTeamFilter();
                WindowManager.ShowDialog(Strings.ErrorTitle, Strings.NoTeamCalendarAvailableOfflineText);
            }
        }

        #endregion
    }
}

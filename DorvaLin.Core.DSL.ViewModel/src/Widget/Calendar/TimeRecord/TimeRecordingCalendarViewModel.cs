/*
 * Specializes the shared calendar view model for time recording. Initialize resolves the time
 * record object type as the main type, ApplyContext loads the saved record-type filter and holiday
 * flag, and every filter change writes them back to settings. Selecting a phone call or
 * appointment starts creating a new record from it; any other selection opens the record along
 * with the same-type objects of the current page. Record creation itself is left to subclasses
 * through two abstract hooks, and CreateNewRecordAsync only works out the start time to hand them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Service;

using static DorvaLin.Core.Base.Resource.Colors;
using static DorvaLin.Core.Base.Resource.Strings.Strings;

using CalendarViewModelBase = DorvaLin.Core.DSL.ViewModel.Widget.Calendar.CalendarViewModelBase;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord
{
    public abstract class TimeRecordingCalendarViewModel : CalendarViewModelBase
    {
        /// <summary>
        /// Exposed as protected so subclasses can run their creation commands through it; the same
        /// factory is also handed to the base constructor.
        /// </summary>
        protected readonly ICommandHandlerFactory CommandHandlerFactory;

        /// <summary>
        /// One static header/body colour pair shared by every drawable record of the main type; all
        /// other types get the repository defaults.
        /// </summary>
        private static readonly DrawableItemColors TimeRecordColors = new DrawableItemColors(CalendarObjectTypeTimeRecordHeader, CalendarObjectTypeTimeRecordBody);

        private readonly ISettings _settings;
        /// <summary>
        /// Assigned only in Initialize, and stays null when the definition repository has no time
        /// record object type.
        /// </summary>
        private ObjectType _mainObjectType;
        public override ObjectType MainObjectType => _mainObjectType;

        /// <summary>
        /// Subclass hook that creates a record beginning at the given time; CreateNewRecordAsync
        /// calls it after choosing the date and time.
        /// </summary>
        protected abstract Task CreateNewRecordWithStartTimeAsync(DateTime startTime);

        /// <summary>
        /// Subclass hook that creates a record from a selected phone call or appointment;
        /// OnRecordSelected starts it without awaiting.
        /// </summary>
        protected abstract Task CreateNewRecordFromSourceAsync(ICoreDataObject sourceCoreDataObject);

        protected TimeRecordingCalendarViewModel(ISession session,
                                                 IMainThreadDispatcher mainThreadDispatcher,
                                                 IDateTimeInfoProvider dateTimeInfoProvider,
                                                 IDefinitionRepository definitionRepository,
                                                 IPopupViewModelFactory popupViewModelFactory,
                                                 ICommandHandlerFactory commandHandlerFactory,
                                                 ICalendarDataSourceFactory calendarDataSourceFactory,
                                                 IImageProviders imageProviders,
                                                 IWindowManager windowManager,
                                                 IPublicHolidayProvider publicHolidayProvider,
                                                 ICalendarRowHeightProvider rowHeightProvider,
                                                 IRadialMenuViewModelFactory radialMenuViewModelFactory,
                                                 IDateFormatter dateFormatter,
                                                 IScriptEvaluatorFactory scriptEvaluatorFactory,
                                                 ISettings settings)
            : base(session, mainThreadDispatcher, dateTimeInfoProvider, definitionRepository, popupViewModelFactory, commandHandlerFactory, calendarDataSourceFactory, imageProviders, windowManager, publicHolidayProvider, rowHeightProvider, radialMenuViewModelFactory, dateFormatter, scriptEvaluatorFactory)
        {
            CommandHandlerFactory = commandHandlerFactory;
            _settings = settings;
        }

        public override void Initialize()
        {
            // The main type is assigned before base.Initialize runs, so it is already set for
            // anything the base does during initialization.
            if (DefinitionRepository.ObjectTypes.TryGetObjectType(ObjectTypeNames.TimeRecord, out var timeRecordType))
            {
                _mainObjectType = timeRecordType;
            }
            base.Initialize();
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // These assignments come after the base call, so they replace any title, start date or
            // holiday flag the base context handling may have set.
            Title = TimeRecordingCalendarTitle;
            FirstDateOfSelectedPage = DateTimeInfoProvider.Today;
            ShowPublicHolidays = _settings.TimeRecordCalendarRecordTypeShowPublicHolidays.Value;

            SetObjectTypeNameFilter(GetDefaultObjectTypeNameSelection().ToArray());

            // Setting the view mode goes through the main thread dispatcher; it is the only step
            // in this method sent there.
            MainThreadDispatcher.Invoke(() => SetViewMode(null));
        }

        private IEnumerable<ObjectTypeName> GetDefaultObjectTypeNameSelection()
        {
            // Any saved selection that is not null is used as is, even an empty one. Only a
            // never-saved (null) value falls back to every available type except phone calls.
            if (_settings.TimeRecordCalendarRecordTypeFilterSettings.Value != null)
            {
                return _settings.TimeRecordCalendarRecordTypeFilterSettings.Value;
            }

            return GetAvailableObjectTypeNames().Where(objectTypeName => objectTypeName != ObjectTypeNames.PhoneCall);
        }

        protected override DrawableItemColors GetDrawableItemColor(DrawableRecordBase drawableRecord)
        {
            // Types are compared by name. A record whose type name equals the time record type's
            // name gets the shared time record colours.
            if (drawableRecord.ObjectTypeName == MainObjectType.Name)
            {
                return TimeRecordColors;
            }
            return CalendarColorRepository.GetDefaultDrawableItemColors();
        }

        protected override IReadOnlyCollection<IPermissionObject> GetPermissionOwners()
        {
            // Builds a one-element collection from the session owner, so the current user is the
            // only permission owner returned.
            return new[]
            {
                new UserObject
                {
                    DisplayName = Session.Owner.DisplayName,
                    Administrator = Session.Owner.Administrator,
                    Oid = Session.Owner.Oid,
                    GGUID = Session.Owner.Guid
                }
            };
        }

        protected override void OnObjectTypeFilterChanged(IReadOnlyCollection<ObjectTypeName> selectedObjectTypeNames, bool showPublicHolidays)
        {
            // The holiday flag is saved from the ShowPublicHolidays property rather than the
            // showPublicHolidays argument, and it is read after the base call has run.
            base.OnObjectTypeFilterChanged(selectedObjectTypeNames, showPublicHolidays);
            _settings.TimeRecordCalendarRecordTypeFilterSettings.Value = selectedObjectTypeNames;
            _settings.TimeRecordCalendarRecordTypeShowPublicHolidays.Value = ShowPublicHolidays;
        }

        protected override void OnRecordSelected(ICoreDataObject selectedDataObject)
        {

            // A null selection is ignored, so neither creation nor navigation happens.
            if (selectedDataObject == null)
            {
                return;
            }

            if (IsTimeRecordSourceRecord(selectedDataObject))
            {
                // The creation task is not awaited; Forget lets this synchronous handler return at
                // once while creation continues.
                CreateNewRecordFromSourceAsync(selectedDataObject).Forget();
                return;
            }

            NavigateWithRecordsOfSelectedType(selectedDataObject);
        }

        protected override bool NavigatesToRecord(ICoreDataObject selectedDataObject)
        {
            // Must stay consistent with OnRecordSelected: source records lead to creating a new
            // record, not to opening the selected one.
            return !IsTimeRecordSourceRecord(selectedDataObject);
        }

        private bool IsTimeRecordSourceRecord(ICoreDataObject coreDataObject)
        {
            // Phone calls and appointments are the only types treated as sources for a new time
            // record.
            return coreDataObject.ObjectTypeName == ObjectTypeNames.PhoneCall || coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment;
        }

        private void NavigateWithRecordsOfSelectedType(ICoreDataObject selectedDataObject)
        {
            // Keeps only the current page's mass-data objects whose object type matches the
            // selection. If the page, its data or its objects are null, an empty sequence is used
            // instead.
            var massData = SelectedCalendarPage?.MassData?.Objects?.Where(dataObject => dataObject.ObjectType == selectedDataObject.ObjectType)
                ?? Enumerable.Empty<ICoreDataObject>();

            var massDataContext = new DataObjectWithCustomMassDataContextItem(massData, selectedDataObject, null);

            // Uses the definition's open-record action when it has one, otherwise a fixed default
            // intent.
            var intentProperty = Definition?.OpenRecordAction ?? new IntentProperty("smartdesign.base.OpenRecordWithList");
            MainThreadDispatcher.Invoke(() =>
            {
                // Navigation runs on the main thread and is skipped if there is no owner form.
                OwnerForm?.Navigate(intentProperty, massDataContext);
            });
        }

        protected override async Task CreateNewRecordAsync()
        {
            // In weekly view, when the page's first date falls in the current week, the start is
            // today. Otherwise it is the page's first date, or today if that date is null.
            var startTime = IsWeeklyView && IsDayInCurrentWeek(FirstDateOfSelectedPage ?? DateTimeInfoProvider.Today)
                ? DateTimeInfoProvider.Today
                : (FirstDateOfSelectedPage ?? DateTimeInfoProvider.Today);

            var date = startTime.Date;
            // Keeps the chosen day and adds the current time of day. For example, a page starting
            // on Monday with the clock at 14:30 gives Monday 14:30.
            var dateTime = date.Add(DateTimeInfoProvider.TimeOfDay);

            await CreateNewRecordWithStartTimeAsync(dateTime);
        }
    }
}

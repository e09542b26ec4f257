/*
 * Builds a time-recording calendar that adds a toolbar summary of hours recorded in the selected
 * month and week, and adds the flows that create new time records. Double-tapping a slot or
 * copying an existing record snaps the times to the session's time-recording granularity and
 * validates the span before a new-record command runs. The double-tap path first asks whether to
 * create a blank record or one based on a history entry. Reloading the calendar also reloads the
 * nested summary view model, which queries the backend for the current user's records across the
 * month and week, totals them and publishes an immutable summary object. A private renderer is
 * bound to that summary property, lays out two label/value rows in Measure and draws them in Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Util;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using ComparisonFilter = LorleRix.DomainEntity.Query.ComparisonFilter;
using Query = LorleRix.DomainEntity.Query.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord
{
    /// <summary>
    /// Extends the base calendar with a summary widget and granularity-aware record creation. The
    /// extra dependencies held below serve only the history popup, the creation command parameters
    /// and the summary loading.
    /// </summary>
    public sealed class GwTimeRecordingCalendarViewModel : TimeRecordingCalendarViewModel
    {
        private readonly IBackend _backend;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        /// <summary>
        /// Created once in the constructor and used both by the toolbar widget and by ReloadAsync,
        /// so the summary that is rendered and the one that is reloaded are the same instance.
        /// </summary>
        private readonly GwTimeRecordingCalendarSummaryViewModel _summaryViewModel;

        public GwTimeRecordingCalendarViewModel(
            [NotNull] ISession session,
            [NotNull] IMainThreadDispatcher mainThreadDispatcher,
            [NotNull] IDateTimeInfoProvider dateTimeInfoProvider,
            [NotNull] IDefinitionRepository definitionRepository,
            [NotNull] IPopupViewModelFactory popupViewModelFactory,
            [NotNull] ICommandHandlerFactory commandHandlerFactory,
            [NotNull] ICalendarDataSourceFactory calendarDataSourceFactory,
            [NotNull] IImageProviders imageProviders,
            [NotNull] IWindowManager windowManager,
            [NotNull] IPublicHolidayProvider publicHolidayProvider,
            [NotNull] ICalendarRowHeightProvider rowHeightProvider,
            [NotNull] IRadialMenuViewModelFactory radialMenuViewModelFactory,
            [NotNull] IDateFormatter dateFormatter,
            [NotNull] IScriptEvaluatorFactory scriptEvaluatorFactory,
            [NotNull] ISettings settings,
            [NotNull] IBackend backend,
            [NotNull] ICustomPopupFactory customPopupFactory,
            [NotNull] ICoreDataObjectFactory coreDataObjectFactory,
            [NotNull] IDataObjectRepository dataObjectRepository,
            [NotNull] ISelectorPopupBuilderFactory selectorPopupBuilderFactory,
            [NotNull] IDeviceInfoProvider deviceInfoProvider,
            [NotNull] IDurationConverter durationConverter) : base(session,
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
                                                                   scriptEvaluatorFactory,
                                                                   settings)
        {
            // Only the dependencies the base class does not take are kept here. The rest are
            // reached through base members such as Session, WindowManager, DefinitionRepository
            // and CommandHandlerFactory.
            _backend = backend;
            _customPopupFactory = customPopupFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;

            // The summary view model gets this calendar so it can read SelectedCalendarPage at
            // reload time. It receives the base Session property, which is already set because the
            // base constructor runs before this body.
            _summaryViewModel = new GwTimeRecordingCalendarSummaryViewModel(deviceInfoProvider,
                                                                            _backend,
                                                                            Session,
                                                                            durationConverter,
                                                                            this);
        }

        /// <summary>
        /// The left side holds the filter, view-switch, date-picker and today buttons in that
        /// order. The right side holds the summary widget followed by the new-record button. The
        /// switch-view caption is updated only after all buttons have been added.
        /// </summary>
        protected override void InitializeToolbar()
        {
            AddToolbarImageButton(Alignment.LEFT, "command_settings", ShowRecordTypeFilterPopupCommand);
            AddToolbarSwitchViewButton();
            AddToolbarImageButton(Alignment.LEFT, "command_calendar_select_date", ShowDatePickerCommand);
            AddToolbarGoToTodayButton();
            AddToolbarWidget(Alignment.RIGHT,
                             new SimpleRenderableViewModel(CreateSummaryRenderer, _summaryViewModel));
            AddToolbarImageButton(Alignment.RIGHT, "command_new", CreateNewRecordCommand);

            UpdateSwitchViewButtonCaption();
        }

        /// <summary>
        /// Runs the base calendar reload and the summary reload at the same time. The summary
        /// catches its own cancellation and errors, so a failed summary load does not fault the
        /// returned task.
        /// </summary>
        public override async Task ReloadAsync()
        {
            await Task.WhenAll(base.ReloadAsync(), _summaryViewModel.ReloadAsync());
        }

        protected override async Task OnDateDoubleTappedAsync(DateTime startTime, bool wholeDay)
        {
            // Snaps the tapped time down to the granularity and makes the default span exactly one
            // granularity step long. With a 15-minute setting, the end is the snapped start plus
            // 15 minutes.
            startTime = FloorToGranularity(startTime);
            var endTime = startTime.AddMinutes(Session.Settings.TimeRecording.RealTimeGranularityMinutes);

            // Validation runs before the user is asked anything. An invalid slot ends with the
            // error dialog, and no popup or command follows.
            var validationResult = TimeRecordUtilGw.CalculateValidity(DateTimeInfoProvider,
                                                                      Session,
                                                                      startTime,
                                                                      endTime,
                                                                      true);

            if (!validationResult.Valid)
            {
                await WindowManager.ShowDialogAsync(Strings.ErrorTitle, validationResult.ErrorMessage);
                return;
            }

            // Offers two creation options plus a cancel button. Only a real selection continues,
            // so cancelling or dismissing the popup returns without creating anything.
            var result = await _selectorPopupBuilderFactory.CreateSingleSelect<TimeRecordCreationOption>()
                                                           .WithCancelButton()
                                                           .WithItem(Strings.TimeRecordingCalendarNewTimeRecordTitle,
                                                                     TimeRecordCreationOption.CreateNew)
                                                           .WithItem(Strings
                                                                         .TimeRecordingCalendarNewTimeRecordFromHistoryCaption,
                                                                     TimeRecordCreationOption.CreateFromHistory)
                                                           .Build()
                                                           .ShowAsync();

            if (result.Type != SelectorPopupResultType.Selected)
            {
                return;
            }

            // The end time computed above is used only for validation. Both branches receive just
            // the snapped start time.
            switch (result.Value)
            {
                case TimeRecordCreationOption.CreateNew:
                    await CreateNewRecordWithStartTimeAsync(startTime);
                    break;

                case TimeRecordCreationOption.CreateFromHistory:
                    await ShowTimeRecordHistoryDialogAsync(startTime);
                    break;
            }
        }

        /// <summary>
        /// Wraps the start time in a custom initialization parameter. It then runs the new-record
        /// command once, with this calendar as context and no source object, asking for the
        /// calendar's main object type.
        /// </summary>
        protected override async Task CreateNewRecordWithStartTimeAsync(DateTime startTime)
        {
            var initializationParameters = new DataObjectInitializationParametersBuilder()
                                           .SetCustomParameter(new TimeRecordInitializationParameter(startTime))
                                           .Build();

            var result = await CommandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>(
                                                         "smartdesign.time.new",
                                                         new CoreDataObjectCommandExecutionContext(this, null),
                                                         parameters =>
                                                         {
                                                             parameters.ObjectTypeToCreate = MainObjectType;
                                                             parameters.InitializationParameters = initializationParameters;
                                                         });
        }

        /// <summary>
        /// Opens a modal overlay for picking an earlier time record. The chosen record becomes the
        /// direct ancestor of the new one, and the tapped start time is still passed as the custom
        /// parameter.
        /// </summary>
        private async Task ShowTimeRecordHistoryDialogAsync(DateTime startTime)
        {
            var customFormContent = new GwTimeRecordFromHistoryCustomFormContent(_backend,
                                                                                 _coreDataObjectFactory,
                                                                                 Session,
                                                                                 DefinitionRepository.ObjectTypes);

            var editFormResult = await _customPopupFactory.CreateOverlayPopup(customFormContent)
                                                          .ShowModalAsync();

            // Continues only for a positive result that carries a data object. A null result, a
            // non-positive result, or a positive result without a DataObjectResult all return
            // without creating a record.
            if (editFormResult == null || editFormResult.Type != ModalFormResultType.Positive ||
                !editFormResult.TryGetResultObject(out DataObjectResult dataObjectResult))
            {
                return;
            }

            // Uses the same builder as the blank-record path, but also registers the picked object
            // as direct ancestor through the repository.
            var initializationParameters = new DataObjectInitializationParametersBuilder()
                                           .SetCustomParameter(new TimeRecordInitializationParameter(startTime))
                                           .SetDirectAncestor(_dataObjectRepository, dataObjectResult.CoreDataObject)
                                           .Build();

            // Uses the same command and context as the blank path; only the initialization
            // parameters differ.
            var result = await CommandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>(
                                                         "smartdesign.time.new",
                                                         new CoreDataObjectCommandExecutionContext(this, null),
                                                         parameters =>
                                                         {
                                                             parameters.ObjectTypeToCreate = MainObjectType;
                                                             parameters.InitializationParameters = initializationParameters;
                                                         });
        }

        /// <summary>
        /// Copies an existing record. Its start and end are snapped to the granularity only to
        /// validate the span. The linked-record command then receives the source object through its
        /// execution context, not through parameters.
        /// </summary>
        protected override async Task CreateNewRecordFromSourceAsync([NotNull] ICoreDataObject sourceCoreDataObject)
        {
            // The start is floored and the end rounded. A missing start or end stays null and is
            // handed to the validator as null, because the nullable overloads return null instead
            // of snapping.
            var startTime = FloorToGranularity(sourceCoreDataObject[FieldNames.StartDt].GetValue<DateTime?>());
            var endTime = RoundToGranularity(sourceCoreDataObject[FieldNames.EndDt].GetValue<DateTime?>());

            var validationResult = TimeRecordUtilGw.CalculateValidity(DateTimeInfoProvider,
                                                                      Session,
                                                                      startTime,
                                                                      endTime,
                                                                      true);

            if (!validationResult.Valid)
            {
                await WindowManager.ShowDialogAsync(Strings.ErrorTitle, validationResult.ErrorMessage);
                return;
            }

            // Unlike the double-tap path, no start time or ancestor is supplied here. The source
            // object travels in the execution context, and only the object type is set on the
            // parameters.
            var result = await CommandHandlerFactory.ExecuteOnceAsync<NewLinkedCommandParameters>(
                                                         "smartdesign.time.new_linked_timerecord",
                                                         new CoreDataObjectCommandExecutionContext(
                                                             this,
                                                             sourceCoreDataObject),
                                                         parameters =>
                                                         {
                                                             parameters.ObjectTypeToCreate = MainObjectType;
                                                         });
        }

        /// <summary>
        /// Nullable wrapper that keeps a missing value missing and otherwise defers to the
        /// non-nullable overload below.
        /// </summary>
        private DateTime? FloorToGranularity(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
            {
                return null;
            }
            return FloorToGranularity(dateTime.Value);
        }

        /// <summary>
        /// Reads the granularity from the session settings on every call, so the current setting is
        /// applied each time without keeping a copy in this view model.
        /// </summary>
        private DateTime FloorToGranularity(DateTime dateTime)
        {
            var granularity = TimeSpan.FromMinutes(Session.Settings.TimeRecording.RealTimeGranularityMinutes);
            return DateTimeUtils.Floor(dateTime, granularity);
        }

        /// <summary>
        /// Rounds rather than floors, and reads the same granularity setting as the floor helpers.
        /// A null input stays null.
        /// </summary>
        private DateTime? RoundToGranularity(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
            {
                return null;
            }
            var granularity = TimeSpan.FromMinutes(Session.Settings.TimeRecording.RealTimeGranularityMinutes);
            return DateTimeUtils.Round(dateTime.Value, granularity);
        }

        /// <summary>
        /// Each call returns a new renderer instance.
        /// </summary>
        private IRenderer CreateSummaryRenderer()
        {
            return new GwTimeRecordingCalendarSummaryRenderer();
        }

        /// <summary>
        /// Loads and formats the month and week totals shown in the toolbar. Each change to Summary
        /// raises a property notification, which the renderer's binding follows. Each reload
        /// cancels the token of the run before it, so an older run is asked to stop when a newer
        /// one starts.
        /// </summary>
        internal class GwTimeRecordingCalendarSummaryViewModel : BaseViewModel
        {
            private static readonly ILogger Logger = LogManager.Get<GwTimeRecordingCalendarSummaryViewModel>();

            private readonly IDeviceInfoProvider _deviceInfoProvider;
            private readonly IBackend _backend;
            private readonly ISession _session;
            private readonly IDurationConverter _durationConverter;
            private readonly GwTimeRecordingCalendarViewModel _calendarViewModel;

            /// <summary>
            /// Source of the run in progress, or null when none is running. ReloadAsync replaces it
            /// at the start of each run and clears it when its own run ends.
            /// </summary>
            private CancellationTokenSource _cancellationTokenSource;
            /// <summary>
            /// Replaced as a whole and never mutated, since the summary type exposes only getters.
            /// The renderer therefore always receives a consistent set of four strings.
            /// </summary>
            private GwTimeRecordingCalendarSummary _summary;

            /// <summary>
            /// The setter is private, so only UpdateSummaryAsync changes the value. Each change
            /// raises PropertyChanged for the binding.
            /// </summary>
            public GwTimeRecordingCalendarSummary Summary
            {
                get => _summary;
                private set
                {
                    _summary = value;
                    OnPropertyChanged(nameof(Summary));
                }
            }

            public GwTimeRecordingCalendarSummaryViewModel(
                IDeviceInfoProvider deviceInfoProvider,
                IBackend backend,
                ISession session,
                IDurationConverter durationConverter,
                GwTimeRecordingCalendarViewModel calendarViewModel)
            {
                _deviceInfoProvider = deviceInfoProvider;
                _backend = backend;
                _session = session;
                _durationConverter = durationConverter;
                _calendarViewModel = calendarViewModel;
            }

            /// <summary>
            /// Cancels any earlier run first, then starts a new one with its own source. The local
            /// copy lets the finally block tell its own source apart from one created by a newer
            /// reload.
            /// </summary>
            public async Task ReloadAsync()
            {
                CancellationTokenSource cancellationTokenSource = null;
                try
                {
                    _cancellationTokenSource?.Cancel();
                    cancellationTokenSource = new CancellationTokenSource();
                    _cancellationTokenSource = cancellationTokenSource;

                    await UpdateSummaryAsync(cancellationTokenSource.Token);
                }
                catch(OperationCanceledException)
                {
                }
                catch(Exception e)
                {
                    // Any other error is only logged. Summary keeps whatever was last set, which
                    // may be the placeholder with empty totals.
                    Logger.Error("Failed loading summary", e);
                }
                finally
                {
                    // The run's own source is cleared after it ends, including cancelled and failed
                    // runs; a newer run's source stays, so the next reload can still cancel it.
                    if (_cancellationTokenSource == cancellationTokenSource)
                    {
                        _cancellationTokenSource = null;
                    }
                }
            }

            private async Task UpdateSummaryAsync(CancellationToken cancellationToken)
            {
                // Without a selected page there is no date to summarize. The summary is cleared,
                // so the renderer measures to an empty size and draws nothing.
                if (_calendarViewModel.SelectedCalendarPage == null)
                {
                    Summary = null;
                    return;
                }

                GetTimeFrame(out var selectedDate,
                             out var firstOfWeek,
                             out var lastOfWeek,
                             out var firstOfMonth,
                             out var lastOfMonth);

                // The labels come from the selected date alone and need no backend data.
                var firstOfMonthString = FormatCurrentMonth(selectedDate);
                var firstOfWeekString = FormatCurrentCalendarWeek(selectedDate);

                // Publishes the labels with empty totals before the query, so the toolbar shows
                // the month and week while the totals load.
                Summary = new GwTimeRecordingCalendarSummary(firstOfMonthString,
                                                             string.Empty,
                                                             firstOfWeekString,
                                                             string.Empty);

                // The week can run past either end of the month. Loading from the earlier of the
                // two start dates up to the later of the two end dates lets a single query serve
                // both totals.
                var firstOfCalendarPage = firstOfWeek < firstOfMonth ? firstOfWeek : firstOfMonth;
                var lastOfCalendarPage = lastOfWeek > lastOfMonth ? lastOfWeek : lastOfMonth;

                // One query covers both ranges, and each total filters the same list in memory.
                // Example: if the selected date is Wednesday the 30th of a 30-day month, the week
                // runs from Monday the 28th to Sunday the 4th of the next month. The month runs
                // from the 1st to the 30th, so the query spans the 1st to the following 4th.
                var timeRecords = await LoadTimeRecordsAsync(firstOfCalendarPage, lastOfCalendarPage, cancellationToken);

                // Records that span several dates are clipped to each range, so a record crossing
                // the month or week boundary counts only its part inside that range.
                var totalHoursMonth = CalculateTotalHours(timeRecords, firstOfMonth, lastOfMonth);
                var totalHoursWeek = CalculateTotalHours(timeRecords, firstOfWeek, lastOfWeek);

                // Replaces the placeholder. If the load is cancelled or throws, this line is not
                // reached.
                Summary = new GwTimeRecordingCalendarSummary(firstOfMonthString,
                                                             totalHoursMonth,
                                                             firstOfWeekString,
                                                             totalHoursWeek);
            }

            /// <summary>
            /// Derives the Monday-to-Sunday week that contains the page's first date, and the
            /// calendar month of that date. All bounds are at midnight.
            /// </summary>
            private void GetTimeFrame(out DateTime selectedDate,
                                      out DateTime firstOfWeek,
                                      out DateTime lastOfWeek,
                                      out DateTime firstOfMonth,
                                      out DateTime lastOfMonth)
            {
                var firstDate = _calendarViewModel.SelectedCalendarPage.FirstDate;
                // The time of day is dropped, so every bound below is a midnight and the day
                // arithmetic moves in whole days.
                selectedDate = firstDate.Date;

                var daysToSubstract = 0;
                // Maps the weekday to its distance from Monday. Sunday subtracts six, so it ends
                // rather than starts the week. Example: a Thursday subtracts 3, and lastOfWeek is
                // the Sunday three days after it.
                switch (selectedDate.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        daysToSubstract = 0;
                        break;
                    case DayOfWeek.Tuesday:
                        daysToSubstract = 1;
                        break;
                    case DayOfWeek.Wednesday:
                        daysToSubstract = 2;
                        break;
                    case DayOfWeek.Thursday:
                        daysToSubstract = 3;
                        break;
                    case DayOfWeek.Friday:
                        daysToSubstract = 4;
                        break;
                    case DayOfWeek.Saturday:
                        daysToSubstract = 5;
                        break;
                    case DayOfWeek.Sunday:
                        daysToSubstract = 6;
                        break;
                }

                firstOfWeek = selectedDate.AddDays(-daysToSubstract);
                // lastOfWeek is Sunday at midnight. Callers add one day where they need the end of
                // that Sunday.
                lastOfWeek = firstOfWeek.AddDays(6);

                // The month range comes from the selected date, as the month label does, also when
                // the week starts in the previous month.
                firstOfMonth = new DateTime(selectedDate.Year, selectedDate.Month, 1);
                // DaysInMonth handles month lengths and leap years, giving for example the 29th
                // for February in a leap year.
                lastOfMonth = new DateTime(firstOfMonth.Year,
                                           firstOfMonth.Month,
                                           DateTime.DaysInMonth(firstOfMonth.Year, firstOfMonth.Month));
            }

            /// <summary>
            /// Asks the backend for the session owner's time records that overlap the span from
            /// firstDate to the end of lastDate, sorted by start. It reads only the Gguid, start,
            /// end and actual-time fields.
            /// </summary>
            private async Task<IReadOnlyList<IDataObject>> LoadTimeRecordsAsync(DateTime firstDate,
                                                                                DateTime lastDate,
                                                                                CancellationToken cancellationToken)
            {
                // A record qualifies when it starts no later than the midnight after lastDate and
                // ends no earlier than firstDate. Records that only touch a bound are included
                // here and later trimmed or dropped per interval.
                var query = new Query
                {
                    Filter = new LogicFilter(LogicFilterType.And,
                                             new ComparisonFilter.GuidComparisonFilter(
                                                 FieldNames.TimeRecord.UserGuid,
                                                 ComparisonOperator.Equal,
                                                 _session.Owner.Guid),
                                             new ComparisonFilter.DateTimeComparisonFilter(FieldNames.TimeRecord.Start,
                                                                                           ComparisonOperator
                                                                                               .LessThanOrEqual,
                                                                                           lastDate.AddDays(1)),
                                             new ComparisonFilter.DateTimeComparisonFilter(FieldNames.TimeRecord.End,
                                                                                           ComparisonOperator
                                                                                               .GreaterThanOrEqual,
                                                                                           firstDate)),
                    OrderBy = new[]
                              {
                                  new QueryOrdering
                                  {
                                      Direction = SortOrderDirection.Ascending,
                                      Field = FieldNames.TimeRecord.Start
                                  }
                              },
                    TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.TimeRecord)
                };

                var result = await _backend.GetDataObjectList(
                                               ObjectTypeNames.TimeRecord,
                                               query,
                                               "",
                                               null,
                                               1,
                                               -1,
                                               new[]
                                               {
                                                   FieldNames.Gguid,
                                                   FieldNames.TimeRecord.Start,
                                                   FieldNames.TimeRecord.End,
                                                   FieldNames.TimeRecord.ActualTime
                                               },
                                               false,
                                               false,
                                               cancellationToken);

                // Only the object list is returned. The totals just sum durations, so they do not
                // depend on the ordering.
                return result.Objects;
            }

            /// <summary>
            /// Formats the short month name and four-digit year with the device's format culture
            /// rather than the thread culture.
            /// </summary>
            private string FormatCurrentMonth(DateTime firstDate)
            {
                var dateTimeFormat = _deviceInfoProvider.FormatCulture.DateTimeFormat;
                return firstDate.ToString("MMM yyyy", dateTimeFormat);
            }

            /// <summary>
            /// The week label uses the ISO 8601 week number of the selected date. A date in the
            /// first days of January can belong to the last week of the previous year.
            /// </summary>
            private string FormatCurrentCalendarWeek(DateTime firstDate)
            {
                return $"{Strings.CurrentWeek} {DateTimeUtils.GetIso8601WeekOfYear(firstDate)}";
            }

            /// <summary>
            /// Sums each record's duration inside the interval and formats the sum as hours and
            /// minutes. The hours do not wrap at 24.
            /// </summary>
            private string CalculateTotalHours(IReadOnlyList<IDataObject> timeRecords,
                                               DateTime intervalStart,
                                               DateTime intervalEnd)
            {
                // as the end date of a time record is always set to the start of the day, in this case the full
                // selected day should be included
                intervalEnd = intervalEnd.AddDays(1);

                // From here, intervalEnd is the midnight after the last day, and
                // GetDurationForInterval treats it as an exclusive bound for record starts.
                var totalDuration = TimeSpan.Zero;
                foreach (var timeRecord in timeRecords)
                {
                    totalDuration += GetDurationForInterval(timeRecord, intervalStart, intervalEnd);
                }

                // Converts to minutes as whole hours times 60, plus the minute component, plus
                // seconds as a fraction, rounded half away from zero. Example: 1 day 2 h 30 min 40
                // s has TotalHours of about 26.51, giving 1560 + 30 + 0.67 = 1590.67, which rounds
                // to 1591. Milliseconds are ignored.
                var totalMinutes = Math.Round(Math.Floor(totalDuration.TotalHours) * 60 + totalDuration.Minutes +
                                              (totalDuration.Seconds / 60.0),
                                              MidpointRounding.AwayFromZero);
                var minutes = totalMinutes % 60;
                // Continuing the example, 1591 minutes gives floor(26.52) = 26 hours and 31
                // minutes, shown as "26:31". The 00 format pads to two digits but never truncates,
                // so 125 hours print with three digits.
                return $"{Math.Floor(totalMinutes / 60):00}:{minutes:00}";
            }

            /// <summary>
            /// Returns the part of one record that counts toward the interval. This is zero when
            /// the record does not overlap, the stored actual time when it starts and ends on the
            /// same date, and otherwise the clipped wall-clock span.
            /// </summary>
            private TimeSpan GetDurationForInterval(IDataObject timeRecord,
                                                    DateTime intervalStart,
                                                    DateTime intervalEnd)
            {
                var startTime = timeRecord.GetField<DateTime?>(FieldNames.TimeRecord.Start);
                var endTime = timeRecord.GetField<DateTime?>(FieldNames.TimeRecord.End);

                // e.g. for a time record which was added in a different week, this calculation cannot be used
                // based on this, another logic has to be used
                // this logic has to be adjusted once time records are saved as UTC, since currently the backend
                // moves the dates back and forth when converting them as HTML5-strings
                if (startTime == null ||
                    startTime.Value >= intervalEnd ||
                    endTime == null ||
                    endTime.Value < intervalStart)
                {
                    return TimeSpan.Zero;
                }

                // Same-date records use the ActualTime field, converted by the duration converter,
                // instead of end minus start, and are not clipped. A missing value counts as zero.
                if (startTime.Value.Date == endTime.Value.Date)
                {
                    return _durationConverter.ConvertFieldValueTo24HTimeSpan(timeRecord.GetField<double?>(FieldNames.TimeRecord.ActualTime) ?? 0);
                }

                // when the start time of the entry is before the start of the interval start at the start of the interval
                var calculationStart = startTime.Value > intervalStart ? startTime.Value : intervalStart;
                // when the end time of the entry is after the end of the interval use the end of the interval
                var calculationEnd = endTime.Value <= intervalEnd ? endTime.Value : intervalEnd;

                // in this case, the time record entry is somehow corrupt / wrong / whatever
                if (calculationStart > calculationEnd)
                {
                    return TimeSpan.Zero;
                }

                // Example: a record from Sunday 22:00 to Monday 02:00, summed for a week starting
                // that Monday, is clipped to Monday 00:00 through 02:00 and contributes two hours.
                return calculationEnd - calculationStart;
            }
        }

        /// <summary>
        /// Draws the summary as a two-by-two grid, with the month label and total on the first row
        /// and the week label and total on the second. The rectangles are computed in Measure and
        /// only read in Draw, so Draw relies on a Measure having run for the current summary.
        /// </summary>
        private class GwTimeRecordingCalendarSummaryRenderer : ViewRendererBase, IBindableRenderer
        {
            /// <summary>
            /// The same font is used for measuring and drawing, so the measured sizes match the
            /// drawn text.
            /// </summary>
            private readonly CrossFont _font = CrossFont.Create(CrossFontSize.Normal,
                                                                CrossFontStyle.Regular);

            private GwTimeRecordingCalendarSummary _summary;
            /// <summary>
            /// Cached size of the value column, which only grows. It starts at the size of "000:00"
            /// and widens when a month total is wider, so the column does not shrink between
            /// updates.
            /// </summary>
            private CrossSize? _valueSize;
            private CrossRect _monthLabelRect;
            private CrossRect _monthValueRect;
            private CrossRect _weekLabelRect;
            private CrossRect _weekValueRect;

            /// <summary>
            /// Transparent, so the renderer adds no fill of its own behind the text.
            /// </summary>
            public override Color BackgroundColor => Color.Transparent;

            /// <summary>
            /// Assigning a new summary invalidates the size, so the next layout pass measures the
            /// new strings.
            /// </summary>
            public GwTimeRecordingCalendarSummary Summary
            {
                get => _summary;
                set
                {
                    _summary = value;
                    InvalidateSize();
                }
            }

            /// <summary>
            /// Returns an empty size when there is no summary or the height is not specified.
            /// Otherwise the width covers labels, gap, values and a trailing gap, and the height is
            /// taken from the spec.
            /// </summary>
            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                if (Summary == null || sizeSpec.HeightSpec.Unspecified)
                {
                    return CrossSize.Empty;
                }

                var monthLabelSize = measuringCanvas.MeasureText(Summary.CurrentMonth, _font);
                var weekLabelSize = measuringCanvas.MeasureText(Summary.CurrentWeek, _font);

                // Both labels get the wider label's width, so the value column lines up. The week
                // row sits directly below the month row.
                var labelWidth = Math.Max(monthLabelSize.Width, weekLabelSize.Width);

                _monthLabelRect = new CrossRect(CrossPoint.Origin,
                                                new CrossSize(labelWidth, monthLabelSize.Height));
                _weekLabelRect = new CrossRect(_monthLabelRect.BottomLeft,
                                               new CrossSize(labelWidth, weekLabelSize.Height));

                if (!_valueSize.HasValue)
                {
                    // The first measure sets the reference size; later measures reuse it.
                    _valueSize = measuringCanvas.MeasureText("000:00", _font);
                }

                var currentValueSize = measuringCanvas.MeasureText(Summary.CurrentMonthValue, _font);

                // Keeps the wider of the cached size and the current month total. The week total
                // reuses this same size.
                _valueSize = _valueSize.Value.Width > currentValueSize.Width
                                 ? _valueSize
                                 : currentValueSize;

                // The values start 8 units right of the label column's top-right corner, and the
                // week value sits directly under the month value.
                _monthValueRect = new CrossRect(_monthLabelRect.TopRight.Offset(8, 0), _valueSize.Value);
                _weekValueRect = new CrossRect(_monthValueRect.BottomLeft, _valueSize.Value);

                // Example: labels 60 wide and values 40 wide give a value right edge of 60 + 8 +
                // 40 = 108, so the width is 116.
                return new CrossSize(_weekValueRect.Right + 8 , sizeSpec.HeightSpec.Dimension);
            }

            /// <summary>
            /// Draws the four strings into the rectangles from the last Measure, all with the same
            /// font, color and top-left alignment. With no summary nothing is drawn.
            /// </summary>
            public override void Draw(ICrossCanvas canvas)
            {
                if (Summary == null)
                {
                    return;
                }

                canvas.DrawText(Summary.CurrentMonth,
                                _monthLabelRect,
                                _font,
                                Colors.FormHeaderText,
                                CrossTextHorizontalAlignment.Left,
                                CrossTextVerticalAlignment.Top,
                                0);
                canvas.DrawText(Summary.CurrentMonthValue,
                                _monthValueRect,
                                _font,
                                Colors.FormHeaderText,
                                CrossTextHorizontalAlignment.Left,
                                CrossTextVerticalAlignment.Top,
                                0);
                canvas.DrawText(Summary.CurrentWeek,
                                _weekLabelRect,
                                _font,
                                Colors.FormHeaderText,
                                CrossTextHorizontalAlignment.Left,
                                CrossTextVerticalAlignment.Top,
                                0);
                canvas.DrawText(Summary.CurrentWeekValue,
                                _weekValueRect,
                                _font,
                                Colors.FormHeaderText,
                                CrossTextHorizontalAlignment.Left,
                                CrossTextVerticalAlignment.Top,
                                0);
            }

            /// <summary>
            /// Binds the renderer's Summary to the view model's Summary. Each assignment in the
            /// view model reaches the setter above and triggers a re-measure.
            /// </summary>
            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory
                    .CreateBindingSet<GwTimeRecordingCalendarSummaryRenderer,
                        GwTimeRecordingCalendarSummaryViewModel>();

                bindingSet.Bind(renderer => renderer.Summary,
                                viewModel => viewModel.Summary);

                bindingSet.Apply();
            }
        }

        /// <summary>
        /// The two choices offered after a double tap; the switch in OnDateDoubleTappedAsync
        /// handles each of them.
        /// </summary>
        internal enum TimeRecordCreationOption
        {
            CreateNew,
            CreateFromHistory,
        }

        /// <summary>
        /// Immutable holder of the four display strings. The totals are empty strings while a load
        /// is in progress.
        /// </summary>
        internal class GwTimeRecordingCalendarSummary
        {
            public string CurrentMonth { get; }
            public string CurrentMonthValue { get; }
            public string CurrentWeek { get; }
            public string CurrentWeekValue { get; }

            public GwTimeRecordingCalendarSummary(string currentMonth,
                                                  string currentMonthValue,
                                                  string currentWeek,
                                                  string currentWeekValue)
            {
                CurrentMonth = currentMonth;
                CurrentMonthValue = currentMonthValue;
                CurrentWeek = currentWeek;
                CurrentWeekValue = currentWeekValue;
            }
        }
    }
}

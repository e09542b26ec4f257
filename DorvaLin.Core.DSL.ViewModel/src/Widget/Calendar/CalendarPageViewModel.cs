/*
 * View model for one calendar page that shows either one day or seven days starting at FirstDate.
 * DownloadCalendarItems loads objects from every data source and, optionally, public holidays for
 * that interval, then assigns MassData, whose setter raises change notifications for the two
 * drawable collections. Those collections are rebuilt on each read: timed records are split per
 * day, clipped to the day and arranged by a CalendarDayModel, while whole-day records and holidays
 * are placed in a column and row grid. Holidays must be stored before MassData is assigned,
 * because they raise no notification of their own. Double-tap and radial menu commands forward
 * user actions to the event subscribers or to the radial menu factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    /// <summary>
    /// Holds the page interval, the downloaded objects and the callbacks that every drawable record
    /// receives.
    /// </summary>
    public class CalendarPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Signature for DoubleTappedOnCalendar subscribers; the arguments carry the tapped time
        /// and whether the whole-day section was hit.
        /// </summary>
        public delegate void DoubleTappedOnCalendarEventHandler(DoubleTappedOnCalendarEventArgs eventArgs);

        private readonly ISession _session;
        private readonly IFormViewModel _ownerForm;
        private readonly IImageProviders _imageProviders;
        private readonly ICalendarRowHeightProvider _rowHeightProvider;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Evaluated again for each data source on every download; only the Oid of each returned
        /// object is sent to the source.
        /// </summary>
        private readonly Func<IReadOnlyCollection<IPermissionObject>> _getPermissionObjectsFunc;
        /// <summary>
        /// The tap handler and the navigation predicate are passed unchanged into each calendar and
        /// whole-day record built here.
        /// </summary>
        private readonly Action<ICoreDataObject> _tapHandlerAction;
        private readonly Func<ICoreDataObject, bool> _navigatesOnTapFunc;
        /// <summary>
        /// Called once per built record, after construction, to assign its colors.
        /// </summary>
        private readonly Func<DrawableRecordBase, DrawableItemColors> _getDrawableItemColorsFunc;
        private readonly IPublicHolidayProvider _publicHolidayProvider;

        private DateTime _firstDate;
        private CoreMassData _massData = new CoreMassData();
        /// <summary>
        /// Changing this raises no notification; it is read only when the drawable collections are
        /// rebuilt.
        /// </summary>
        private PublicHolidayCollection _publicHolidays = new PublicHolidayCollection();
        private bool _isWeeklyView;
        internal readonly IEnumerable<ICalendarDataSource> DataSources;

        public DateTime FirstDate
        {
            get { return _firstDate;}
            internal set
            {
                _firstDate = value;
                OnPropertyChanged(nameof(FirstDate));
            }
        }

        public CoreMassData MassData
        {
            get { return _massData;}
            // Also notifies both drawable collection properties, so bindings read them again and
            // trigger a rebuild from the new objects.
            set
            {
                _massData = value;
                OnPropertyChanged(nameof(MassData));
                OnPropertyChanged(nameof(DrawableCalendarRecords));
                OnPropertyChanged(nameof(DrawableAllDayRecords));
            }
        }

        /// <summary>
        /// Nothing is cached: every get builds a new collection and runs the full layout again.
        /// </summary>
        public ObservableCollection<DrawableRecordBase> DrawableCalendarRecords => CreateDrawableCalendarRecords();
        public ObservableCollection<DrawableRecordBase> DrawableAllDayRecords => CreateDrawableAllDayRecords();

        public bool IsWeeklyView
        {
            get { return _isWeeklyView; }
            set
            {
                _isWeeklyView = value;
                OnPropertyChanged(nameof(IsWeeklyView));
                // NumberOfDisplayedDays depends on this flag, so it is notified as well.
                OnPropertyChanged(nameof(NumberOfDisplayedDays));
            }
        }

        /// <summary>
        /// Each get returns a new command instance bound to the same handler.
        /// </summary>
        public ICommand DoubleTapCommand => new SimpleCommand<DateTime>(OnDoubleTapped);
        public ICommand WholeDaySectionDoubleTapCommand => new SimpleCommand<DateTime>(OnWholeDaySectionDoubleTapped);

        public int NumberOfDisplayedDays => IsWeeklyView ? 7 : 1;

        public event DoubleTappedOnCalendarEventHandler DoubleTappedOnCalendar;

        public CalendarPageViewModel(DateTime firstDate, bool isWeeklyView, IEnumerable<ICalendarDataSource> dataSources,
            IPublicHolidayProvider publicHolidayProvider, ISession session, IFormViewModel ownerForm,
            IImageProviders imageProviders, ICalendarRowHeightProvider rowHeightProvider,
            IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager,
            Func<IReadOnlyCollection<IPermissionObject>> getPermissionObjectsFunc, Action<ICoreDataObject> tapHandlerAction,
            Func<ICoreDataObject, bool> navigatesOnTapFunc, Func<DrawableRecordBase, DrawableItemColors> getDrawableItemColorsFunc)
        {
            DataSources = dataSources;
            _publicHolidayProvider = publicHolidayProvider;
            _session = session;
            _ownerForm = ownerForm;
            _imageProviders = imageProviders;
            _rowHeightProvider = rowHeightProvider;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _getPermissionObjectsFunc = getPermissionObjectsFunc;
            _tapHandlerAction = tapHandlerAction;
            _navigatesOnTapFunc = navigatesOnTapFunc;
            _getDrawableItemColorsFunc = getDrawableItemColorsFunc;

            // Assigning through the properties raises change notifications already during
            // construction.
            FirstDate = firstDate;
            IsWeeklyView = isWeeklyView;
        }

        /// <summary>
        /// Sources are awaited one after another, and MassData is replaced only once all of them,
        /// plus the holidays, have finished.
        /// </summary>
        public virtual async Task DownloadCalendarItems(bool downloadPublicHolidays)
        {
            var items = new List<ICoreDataObject>();
            foreach (var source in DataSources)
            {
                // A BackendException from one source drops only that source's objects; the
                // remaining sources still contribute theirs.
                try
                {
                    // The end bound is FirstDate plus the day count; for a weekly view starting
                    // Monday 00:00 it is the following Monday 00:00.
                    var set = await source.GetForIntervalAsync(_getPermissionObjectsFunc().Select(o => o.Oid), FirstDate,
                        FirstDate.AddDays(NumberOfDisplayedDays));

                    items.AddRange(set.Objects);
                }
                catch (BackendException)
                {
                }
            }

            try
            {
                // Runs before MassData is set, so the rebuild triggered by the setter already sees
                // the new holidays. If it throws, _publicHolidays keeps its previous value.
                await DownloadPublicHolidays(downloadPublicHolidays);
            }
            catch (BackendException)
            {
                // ignorieren wenn download fehlschlägt, wir haben schliesslich noch genug andere Termine mit denen es schön zum Anschauen ist ;-)
            }

            // This assignment is what makes the drawable collections rebuild.
            MassData = new CoreMassData(items);
        }

        private async Task DownloadPublicHolidays(bool download)
        {
            // Passing false clears any earlier holidays by storing an empty collection.
            var publicHolidays = download
                ? await _publicHolidayProvider.GetPublicHolidaysAsync(FirstDate, FirstDate.AddDays(NumberOfDisplayedDays))
                : new PublicHolidayCollection();

            _publicHolidays = publicHolidays;
        }

        public ObservableCollection<DrawableRecordBase> CreateDrawableCalendarRecords()
        {
            var drawableCalendarRecords = new ObservableCollection<DrawableRecordBase>();
            // When there are neither objects nor holidays, the result is empty. Holidays alone do
            // not add timed records; the loop then only yields empty days.
            if (!MassData.Objects.Any() && !_publicHolidays.Any()) return drawableCalendarRecords;

            // Only objects whose WHOLEDAY flag is false belong in the timed grid; the others go to
            // the whole-day section.
            var calendarRecords = MassData.Objects.Where(dataObject => !dataObject["WHOLEDAY"].GetValue<bool>()).ToList();
            // Inclusive last day: FirstDate plus 6 for a weekly view, FirstDate itself for a daily
            // one.
            var lastDay = FirstDate.AddDays(NumberOfDisplayedDays - 1);
            var day = FirstDate;
            while (day.CompareTo(lastDay) <= 0)
            {
                var itemsForDay = calendarRecords.Where(appointment => AppointmentIsOnDay(appointment, day));
                var drawableItems = CreateDrawableCalendarRecordsForDay(itemsForDay, day);

                // A fresh day model with empty groups is created for each day, so records are
                // arranged only against others on that same day.
                var calendarDayModel = new CalendarDayModel(_rowHeightProvider) {
                    Records = drawableItems,
                    CalendarItemGroups = new List<CalendarItemGroup>()
                };
                calendarDayModel.ArrangeItems();

                // Records are copied after ArrangeItems, so the output holds the arranged state.
                foreach (var drawableRecord in calendarDayModel.Records)
                {
                    drawableCalendarRecords.Add(drawableRecord);
                }

                day = day.AddDays(1);
            }

            return drawableCalendarRecords;
        }

        private ObservableCollection<DrawableRecordBase> CreateDrawableCalendarRecordsForDay(
            IEnumerable<ICoreDataObject> itemsForDay, DateTime day)
        {
            // Each object becomes one record through a factory bound to this day, so a multi-day
            // appointment yields one record per day it touches.
            return new ObservableCollection<DrawableRecordBase>(itemsForDay.Select(CreateDrawableCalendarRecord(day)));
        }

        private Func<ICoreDataObject, CalendarDrawableRecord> CreateDrawableCalendarRecord(DateTime day)
        {
            return dataObject =>
            {
                var systemStartDate = dataObject["START_DT"].GetValue<DateTime>();
                var systemEndDate = dataObject["END_DT"].GetValue<DateTime>();

                // Times are clipped to this day: for an appointment from Monday 22:00 to Tuesday
                // 02:00, Monday's record ends at Tuesday 00:00 and Tuesday's starts at day.
                var displayedStart = systemStartDate.CompareTo(day.Date) < 0 ? day : systemStartDate;
                var displayedEnd = systemEndDate.CompareTo(day.Date.AddDays(1)) > 0 ? day.Date.AddDays(1) : systemEndDate;

                // The constructor receives the clipped times; the initializer then sets
                // DisplayedStart and DisplayedEnd to the unclipped stored times.
                var drawableRecord = new CalendarDrawableRecord(displayedStart, displayedEnd, dataObject, _session, _tapHandlerAction, _navigatesOnTapFunc)
                {
                    DisplayedStart = systemStartDate,
                    DisplayedEnd = systemEndDate,
                };
                // Colors are assigned last because the color function takes the finished record.
                drawableRecord.Colors = _getDrawableItemColorsFunc(drawableRecord);
                return drawableRecord;
            };
        }

        /// <summary>
        /// True when the appointment starts on, ends on or runs across the given day.
        /// </summary>
        private bool AppointmentIsOnDay(ICoreDataObject appoitment, DateTime day)
        {
            var systemStart = appoitment["START_DT"].GetValue<DateTime>().Date;
            var systemEnd = appoitment["END_DT"].GetValue<DateTime>();
            // An end exactly at this day's midnight is moved back one second, so Monday 22:00 to
            // Tuesday 00:00 does not count as a Tuesday appointment.
            if (systemEnd.CompareTo(day.Date) == 0)
                systemEnd = systemEnd.AddSeconds(-1);
            var systemEndDate = systemEnd.Date;

            if (systemEndDate.CompareTo(day.Date) == 0 || systemStart.CompareTo(day.Date) == 0) return true;
            // Covers days strictly between the start and end dates of a multi-day appointment.
            if (systemEndDate.CompareTo(day.Date) > 0 && systemStart.CompareTo(day.Date) < 0) return true;

            return false;
        }

        private ObservableCollection<DrawableRecordBase> CreateDrawableAllDayRecords()
        {
            if (!MassData.Objects.Any() && !_publicHolidays.Any())
            {
                return new ObservableCollection<DrawableRecordBase>();
            }

            // Only objects flagged WHOLEDAY are laid out here.
            var allDayRecords = MassData.Objects.Where(dataObject => dataObject["WHOLEDAY"].GetValue<bool>()).ToList();
            var orderedAllDayItems = OrderAllDayItems(allDayRecords);

            // Holidays come first in the list, so they claim the top rows before any appointment.
            var drawableItems = AddPublicHolidays();
            drawableItems.AddRange(orderedAllDayItems.Select(CreateDrawableAllDayRecordFromDataObject).ToList());
            // EndDate is an inclusive last day here; a record ending the day before FirstDate, or
            // starting on or after the first day after the view, is dropped.
            drawableItems.RemoveAll(item => item.StartDate >= FirstDate.AddDays(NumberOfDisplayedDays) || item.EndDate < FirstDate);

            // Sets Column, ColumnSpan and Row on each item in place, in list order.
            ArrangeAllDayItems(drawableItems);

            return new ObservableCollection<DrawableRecordBase>(drawableItems);
        }

        private List<DrawableRecordBase> AddPublicHolidays()
        {
            return _publicHolidays.Select(CreateDrawablePublicHolidayRecords).ToList();
        }

        private DrawableRecordBase CreateDrawablePublicHolidayRecords(PublicHoliday publicHoliday)
        {
            // A holiday covers exactly its own date and uses fixed colors instead of the color
            // callback.
            return new PublicHolidayDrawableRecord(publicHoliday.Date, publicHoliday.Date, publicHoliday.Name)
            {
                Colors = new DrawableItemColors(new Color(0, 0, 0, 255), new Color(228, 190, 192))
           };
        }

        private DrawableRecordBase CreateDrawableAllDayRecordFromDataObject(ICoreDataObject dataObject)
        {
            var systemStartDate = dataObject["START_DT"].GetValue<DateTime>().Date;
            DateTime systemEndDate;

            try
            {
                // The stored end is treated as exclusive: START Monday and END Wednesday 00:00
                // give Tuesday as the last day. An end on the start day is raised to the start
                // date.
                systemEndDate = dataObject["END_DT"].GetValue<DateTime>().Date.AddDays(-1);
                if (systemEndDate < systemStartDate) systemEndDate = systemStartDate;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Reached when subtracting a day falls below the DateTime range; the record then
                // covers only its start date.
                systemEndDate = systemStartDate;
            }

            var drawableRecord = new AllDayDrawableRecord(systemStartDate, systemEndDate, dataObject, _session, _tapHandlerAction,
                _navigatesOnTapFunc);
            drawableRecord.Colors = _getDrawableItemColorsFunc(drawableRecord);
            return drawableRecord;
        }

        private List<ICoreDataObject> OrderAllDayItems(List<ICoreDataObject> allDayAppointments)
        {
            // Earliest start first, longer spans before shorter ones on the same start, then
            // KEYWORD, which fixes the order in which rows are handed out.
            return allDayAppointments.OrderBy(dataObject => dataObject["START_DT"].GetValue<DateTime>())
                .ThenByDescending(
                    dataObject =>
                        dataObject["END_DT"].GetValue<DateTime>() - dataObject["START_DT"].GetValue<DateTime>())
                .ThenBy(dataObject => dataObject["KEYWORD"].GetValue<string>()).ToList();
        }

        private void ArrangeAllDayItems(IEnumerable<DrawableRecordBase> drawableAllDayItems)
        {
            var processedAllDayItems = new List<DrawableRecordBase>();

            foreach (var drawableItem in drawableAllDayItems)
            {
                var lastDay = FirstDate.AddDays(NumberOfDisplayedDays - 1);
                // The item is clamped to the view. In a weekly view from Monday, an item from
                // Saturday to the next Tuesday gets column 5 and span 2.
                var appointmentStart = drawableItem.StartDate.CompareTo(FirstDate) < 0 ? FirstDate : drawableItem.StartDate;
                var appointmentEnd = lastDay.CompareTo(drawableItem.EndDate) < 0 ? lastDay : drawableItem.EndDate;
                int column = appointmentStart.Subtract(FirstDate).Days;
                int columnSpan = appointmentEnd.Subtract(appointmentStart).Days + 1;

                drawableItem.Column = column;
                drawableItem.ColumnSpan = columnSpan;
                // The row is found before the item is added, so it is only tested against earlier
                // items.
                drawableItem.Row = FindRow(processedAllDayItems, column, columnSpan);
                processedAllDayItems.Add(drawableItem);
            }
        }

        /// <summary>
        /// Rows are assigned as 0, 1, 2 and so on with no gaps, so the groups follow row order. The
        /// first row with no overlap is returned; otherwise Count is the next unused row.
        /// </summary>
        private int FindRow(List<DrawableRecordBase> processedItems, int column, int columnSpan)
        {
            var groupedProcessedItems = processedItems.GroupBy(processedItem => processedItem.Row).ToList();
            foreach (IGrouping<int, DrawableRecordBase> grouping in groupedProcessedItems)
            {
                if (grouping.All(appointment => IsNotConflicting(appointment, column, columnSpan)))
                {
                    return grouping.Key;
                }
            }

            return groupedProcessedItems.Count;
        }

        private bool IsNotConflicting(DrawableRecordBase processedItem, int columnOfCurrentElement,
            int columnSpanOfCurrentElement)
        {
            int processedItemStart = processedItem.Column;
            int processedItemEnd = processedItem.Column + processedItem.ColumnSpan - 1;

            int currentItemStart = columnOfCurrentElement;
            int currentItemEnd = columnOfCurrentElement + columnSpanOfCurrentElement - 1;

            // Both ranges are inclusive: an item covering columns 2 to 4 does not conflict with
            // one at column 5 but does with one at column 4.
            return currentItemEnd < processedItemStart || processedItemEnd < currentItemStart;
        }

        /// <summary>
        /// Each get returns a new command instance.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand =>
            new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            // Nothing opens unless the parameter yields a DrawableRecord that has a data object.
            if (parameter != null
                    && parameter.TryGetItem<DrawableRecord>(out var drawableRecord)
                    && drawableRecord.DataObject != null)
            {
                // The menu icon comes from the summary generated for the record's data object.
                var icon= _imageProviders.GetIconImage(drawableRecord.DataObject?.GenerateSummary().Icon, IconImageOptions.Default);
                var source = new RadialMenuCoreDataObjectSource(drawableRecord.DataObject);
                await _radialMenuViewModelFactory.ShowForDataSourceAsync(
                _windowManager, _ownerForm,null,source, icon, parameter);
            }
        }

        /// <summary>
        /// Raises the event only when it has subscribers.
        /// </summary>
        protected virtual void OnDoubleTappedOnCalendar(DoubleTappedOnCalendarEventArgs eventargs)
        {
            DoubleTappedOnCalendar?.Invoke(eventargs);
        }

        private void OnDoubleTapped(DateTime dateTime)
        {
            // Double taps in the timed grid are reported with wholeDay false.
            InvokeDoubleTappedEvent(dateTime, false);
        }

        private void OnWholeDaySectionDoubleTapped(DateTime dateTime)
        {
            // Double taps in the whole-day section are reported with wholeDay true.
            InvokeDoubleTappedEvent(dateTime, true);
        }

        private void InvokeDoubleTappedEvent(DateTime dateTime, bool wholeDay)
        {
            var eventArgs = new DoubleTappedOnCalendarEventArgs(dateTime, wholeDay);
            OnDoubleTappedOnCalendar(eventArgs);
        }
    }
}

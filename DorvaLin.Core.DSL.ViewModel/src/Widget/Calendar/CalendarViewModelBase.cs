/*
 * Drives a pageable calendar by keeping a sliding window of page view models around the selected
 * page, and builds a header with left and right toolbars around a title. Subclasses fill the
 * toolbar, supply record behaviour and create records. RecreateCalendarPagesForDate builds a fresh
 * set of pages for a jump to today, a date-picker choice or a view mode change; as the user pages
 * forward or back, the set is shifted one page at a time. Each selection change reloads the
 * selected page and its two neighbours through ReloadAsync. The object type filter turns the
 * chosen type names into data sources held in one list that every created page receives, and
 * display class changes switch between day and week view and hide header items on small displays.
 * Initialize must run before the toolbar helpers are used, since the toolbars only exist from then
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;
using DatePickerViewModel = DorvaLin.Core.DSL.ViewModel.Widget.Field.DatePickerViewModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    /// <summary>
    /// Base for calendar widgets: subclasses supply the main object type, toolbar buttons,
    /// permission owners, record selection, navigation and colouring callbacks, and record
    /// creation, while this class owns paging, view mode and filtering.
    /// </summary>
    [UseAssociatedViewForAllSubclassesOf(typeof(CalendarViewModelBase))]
    public abstract class CalendarViewModelBase : ContainerViewModel<AbstractCalendarDefinition>, IHeaderProviderWidgetViewModel, IMainObjectTypeDefiningWidgetViewModel
    {
        /// <summary>
        /// Data sources for the currently selected object types; the same list instance is handed
        /// to every page created, and SetObjectTypeNameFilter refills it in place.
        /// </summary>
        private readonly List<ICalendarDataSource> _dataSources = new List<ICalendarDataSource>();
        /// <summary>
        /// False while RecreateCalendarPagesForDate rebuilds the page set, so the selection change
        /// it makes there does not also shift pages.
        /// </summary>
        private bool _isShiftEnabled = true;

        protected readonly ISession Session;
        protected readonly IMainThreadDispatcher MainThreadDispatcher;
        protected readonly IDateTimeInfoProvider DateTimeInfoProvider;
        protected readonly IDefinitionRepository DefinitionRepository;
        protected readonly IPopupViewModelFactory PopupViewModelFactory;
        private readonly ICalendarDataSourceFactory _calendarDataSourceFactory;
        private readonly IImageProviders _imageProviders;
        protected readonly IWindowManager WindowManager;
        private readonly IPublicHolidayProvider _publicHolidayProvider;
        private readonly ICalendarRowHeightProvider _rowHeightProvider;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IDateFormatter _dateFormatter;

        /// <summary>
        /// Number of preloaded pages kept on each side of the selected page; a fresh page set holds
        /// 2 * 3 + 1 = 7 pages.
        /// </summary>
        private const int PRELOAD_DATE_SIZE = 3;

        /// <summary>
        /// Updated on each selection; GoToDate compares against it to skip rebuilding for the same
        /// page, and OnShownAgain uses it to find the page to reselect.
        /// </summary>
        protected DateTime? FirstDateOfSelectedPage
        {
            get;
            set;
        }
        /// <summary>
        /// Set only by SetObjectTypeNameFilter, which must have run before ShowTypeFilterSelector
        /// reads it.
        /// </summary>
        private IReadOnlyCollection<ObjectTypeName> _selectedObjectTypeNames;


        public abstract ObjectType MainObjectType
        {
            get;
        }

        /// <summary>
        /// Passed to each page download and toggled through the type filter popup.
        /// </summary>
        protected bool ShowPublicHolidays;
        private CustomToolbarButtonViewModel _todayButtonViewModel;
        private CustomToolbarButtonViewModel _switchViewButtonViewModel;

        private readonly CustomHeaderContent _headerContent = new CustomHeaderContent(Strings.CalendarTitle, null);
        public IHeaderContent HeaderContent => _headerContent;

        private readonly TitleViewModel _titleViewModel;

        private string _title;

        /// <summary>
        /// Keeps the header content title and the title widget caption in step; an equal value
        /// returns early, so neither is touched.
        /// </summary>
        protected string Title
        {
            get => _title;

            set
            {
                if (string.Equals(_title, value))
                {
                    return;
                }
                _title = value;
                _headerContent.Title = value;
                _titleViewModel.Caption = value;
            }
        }

        /// <summary>
        /// CreateNewPages sets this to false while pages are shifted and back to true afterwards.
        /// </summary>
        public bool DisableAnimation
        {
            get => _disableAnimation;
            set
            {
                _disableAnimation = value;
                OnPropertyChanged(nameof(DisableAnimation));
            }
        }

        /// <summary>
        /// Days covered by one page: 7 in week view, 1 in day view. It is also the step between the
        /// first dates of neighbouring pages.
        /// </summary>
        public int NumberOfDisplayedDays => IsWeeklyView ? 7 : 1;

        private bool _disableAnimation;

        /// <summary>
        /// Null until first assigned; the getter treats that as day view.
        /// </summary>
        private bool? _isWeeklyView;

        public bool IsWeeklyView
        {
            get => _isWeeklyView ?? false;

            // The field is stored before ViewModeChanged runs, so NumberOfDisplayedDays and
            // GetFirstDayOfCurrentPage already see the new mode when the pages are rebuilt. There
            // is no equality check, so every assignment rebuilds the pages.
            internal set
            {
                _isWeeklyView = value;
                OnPropertyChanged(nameof(IsWeeklyView));
                ViewModeChanged();
                OnPropertyChanged(nameof(NumberOfDisplayedDays));
            }
        }

        public bool RefreshNeeded
        {
            get;
        }

        private ToolbarViewModel _leftToolbarViewModel;
        private ToolbarViewModel _rightToolbarViewModel;

        /// <summary>
        /// _titleViewModel is created before Title is assigned because the Title setter writes to
        /// it.
        /// </summary>
        protected CalendarViewModelBase(ISession session, IMainThreadDispatcher mainThreadDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider, IDefinitionRepository definitionRepository,
            IPopupViewModelFactory popupViewModelFactory, ICommandHandlerFactory commandHandlerFactory,
            ICalendarDataSourceFactory calendarDataSourceFactory, IImageProviders imageProviders,
            IWindowManager windowManager, IPublicHolidayProvider publicHolidayProvider,
            ICalendarRowHeightProvider rowHeightProvider, IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IDateFormatter dateFormatter, IScriptEvaluatorFactory scriptEvaluatorFactory)
        {
            Session = session;
            MainThreadDispatcher = mainThreadDispatcher;
            DateTimeInfoProvider = dateTimeInfoProvider;
            DefinitionRepository = definitionRepository;
            PopupViewModelFactory = popupViewModelFactory;
            _calendarDataSourceFactory = calendarDataSourceFactory;
            _imageProviders = imageProviders;
            WindowManager = windowManager;
            _publicHolidayProvider = publicHolidayProvider;
            _rowHeightProvider = rowHeightProvider;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _dateFormatter = dateFormatter;
            CalendarPageViewModels = new System.Collections.ObjectModel.ObservableCollection<CalendarPageViewModel>();

            _titleViewModel = new TitleViewModel(commandHandlerFactory, scriptEvaluatorFactory, mainThreadDispatcher);
            Title = Strings.CalendarTitle;
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeHeader();
        }

        /// <summary>
        /// Builds a borderless form header holding the left toolbar, the centred title and the
        /// right toolbar in that order, and adds it as a child.
        /// </summary>
        private void InitializeHeader()
        {
            var fromHeaderViewModel = new FormHeaderViewModel(MainThreadDispatcher) { BottomBorderVisible = false };

            fromHeaderViewModel.Initialize(new ConfigurableFormHeaderDefinition(), OwnerForm);

            _leftToolbarViewModel = CreateToolbar(Alignment.LEFT);
            _rightToolbarViewModel = CreateToolbar(Alignment.RIGHT);

            // Subclasses add their buttons here, so both toolbars must already exist;
            // AddToolbarWidget skips a toolbar that is still null.
            InitializeToolbar();

            var titleDefinition = new TitleDefinition { Alignment = Alignment.CENTER };
            _titleViewModel.Initialize(titleDefinition, OwnerForm);
            _titleViewModel.Caption = Title;

            fromHeaderViewModel.SetChildren(new WidgetViewModel[] { _leftToolbarViewModel, _titleViewModel, _rightToolbarViewModel });

            AddChild(fromHeaderViewModel);
            // Applies the visibility for the current display class once InitializeToolbar has
            // added its buttons.
            UpdateHeaderVisibility();
        }

        private void UpdateHeaderVisibility()
        {
            UpdateHeaderVisibility(WindowManager.CurrentDisplayClass);
        }

        /// <summary>
        /// Hides the title and the switch-view and today buttons on Small displays and shows them
        /// otherwise; the null checks cover buttons the subclass never added.
        /// </summary>
        private void UpdateHeaderVisibility(DisplayClass displayClass)
        {
            if (_titleViewModel != null)
            {
                _titleViewModel.Visibility = displayClass == DisplayClass.Small ? false : true;
            }

            if (_switchViewButtonViewModel != null)
            {
                _switchViewButtonViewModel.Visibility = displayClass == DisplayClass.Small ? false : true;
            }

            if (_todayButtonViewModel != null)
            {
                _todayButtonViewModel.Visibility = displayClass == DisplayClass.Small ? false : true;
            }
        }

        /// <summary>
        /// Creates an icon button from a named image resource, initializes it without a definition
        /// and appends it to the toolbar on the given side; it is returned so the caller can change
        /// it later.
        /// </summary>
        protected CustomToolbarButtonViewModel AddToolbarImageButton(Alignment alignment, string iconName, ICommand command)
        {
            var viewModel = new CustomToolbarButtonViewModel(ButtonStyle.ICON,
                CrossImage.FromResource(iconName), command);
            viewModel.Initialize(definition: null, ownerForm: OwnerForm);
            AddToolbarWidget(alignment, viewModel);
            return viewModel;
        }

        /// <summary>
        /// The today button goes on the left and is kept so UpdateHeaderVisibility can hide it on
        /// small displays.
        /// </summary>
        protected void AddToolbarGoToTodayButton()
        {
            _todayButtonViewModel =
                AddToolbarTextButton(Alignment.LEFT, Strings.CalendarToday, GoToTodayCommand);
        }

        private CustomToolbarButtonViewModel AddToolbarTextButton(Alignment alignment, string caption, ICommand command)
        {
            var viewModel = new CustomToolbarButtonViewModel(caption, command);
            viewModel.Initialize(definition: null, ownerForm: OwnerForm);
            AddToolbarWidget(alignment, viewModel);
            return viewModel;
        }

        /// <summary>
        /// Only LEFT and RIGHT are handled; any other alignment, or a call made before
        /// InitializeHeader created the toolbars, adds nothing.
        /// </summary>
        protected void AddToolbarWidget(Alignment alignment, WidgetViewModel widgetViewModel)
        {
            switch (alignment)
            {
                case Alignment.LEFT:
                    _leftToolbarViewModel?.AddChild(widgetViewModel);
                    break;
                case Alignment.RIGHT:
                    _rightToolbarViewModel?.AddChild(widgetViewModel);
                    break;
            }
        }

        private ToolbarViewModel CreateToolbar(Alignment alignment)
        {
            var toolbarDefinition = new ToolbarDefinition { Alignment = alignment };
            var toolbarViewModel = new ToolbarViewModel();
            toolbarViewModel.Initialize(toolbarDefinition, OwnerForm);
            return toolbarViewModel;
        }

        /// <summary>
        /// Ordered by ascending first date. RecreateCalendarPagesForDate replaces it as a whole, it
        /// is edited in place when pages shift, and OnUnload sets it to null.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CalendarPageViewModel> CalendarPageViewModels
        {
            get;
            set;
        }

        private CalendarPageViewModel _selectedCalendarPage;

        /// <summary>
        /// Moves the double-tap subscription from the old page to the new one and records the new
        /// page's first date. It then lets OnSelectedPageChanged reload and possibly shift pages
        /// before raising notifications. Assigning null leaves the selected page unchanged.
        /// </summary>
        public CalendarPageViewModel SelectedCalendarPage
        {
            get => _selectedCalendarPage;
            set
            {
                if (_selectedCalendarPage != null)
                {
                    _selectedCalendarPage.DoubleTappedOnCalendar -= SelectedCalendarPageOnDoubleTapped;
                }

                if (value != null)
                {
                    _selectedCalendarPage = value;
                    FirstDateOfSelectedPage = SelectedCalendarPage.FirstDate;
                    _selectedCalendarPage.DoubleTappedOnCalendar += SelectedCalendarPageOnDoubleTapped;
                    OnSelectedPageChanged();
                    // The neighbour pages are derived from the selection, so their notifications
                    // are raised as well.
                    OnPropertyChanged(nameof(NextCalendarPage));
                    OnPropertyChanged(nameof(PreviousCalendarPage));
                    OnPropertyChanged(nameof(SelectedCalendarPage));
                }
            }
        }

        public CalendarPageViewModel PreviousCalendarPage => GetPreviousCalendarPage();

        /// <summary>
        /// On the first page there is no earlier page, so the selected page itself is returned;
        /// after OnUnload has cleared the collection the result is null.
        /// </summary>
        private CalendarPageViewModel GetPreviousCalendarPage()
        {
            if (CalendarPageViewModels == null)
            {
                return null;
            }
            var previousCalendarPageIndex = CalendarPageViewModels.IndexOf(SelectedCalendarPage) - 1;
            if (previousCalendarPageIndex < 0)
            {
                return SelectedCalendarPage;
            }
            return CalendarPageViewModels[previousCalendarPageIndex];
        }

        public CalendarPageViewModel NextCalendarPage => GetNextCalendarPage();

        /// <summary>
        /// Mirrors GetPreviousCalendarPage: on the last page the selected page is returned again.
        /// </summary>
        private CalendarPageViewModel GetNextCalendarPage()
        {
            if (CalendarPageViewModels == null)
            {
                return null;
            }
            var nextCalendarPageIndex = CalendarPageViewModels.IndexOf(SelectedCalendarPage) + 1;
            if (nextCalendarPageIndex >= CalendarPageViewModels.Count)
            {
                return SelectedCalendarPage;
            }
            return CalendarPageViewModels[nextCalendarPageIndex];
        }

        /// <summary>
        /// Builds a fresh set of seven pages centred on the given date. In week view with first
        /// date D the pages start at D-21, D-14, D-7, D, D+7, D+14 and D+21; in day view the step
        /// is one day.
        /// </summary>
        protected void RecreateCalendarPagesForDate(DateTime firstDateForSelectedPage)
        {
            _isShiftEnabled = false;

            if (CalendarPageViewModels == null)
            {
                return;
            }

            // A new collection is filled and then swapped in, so bound views are told of the whole
            // set through a single property change.
            var calendarPagesNew = new System.Collections.ObjectModel.ObservableCollection<CalendarPageViewModel>();
            var newSelectedPage = CreatePageViewModel(firstDateForSelectedPage);
            calendarPagesNew.Add(newSelectedPage);
            for (var i = 1; i <= PRELOAD_DATE_SIZE; i++)
            {
                calendarPagesNew.Insert(0, CreatePageViewModel(firstDateForSelectedPage.AddDays(-i * NumberOfDisplayedDays)));
                calendarPagesNew.Add(CreatePageViewModel(firstDateForSelectedPage.AddDays(i * NumberOfDisplayedDays)));
            }
            CalendarPageViewModels = calendarPagesNew;
            OnPropertyChanged(nameof(CalendarPageViewModels));
            // Selecting after the swap runs OnSelectedPageChanged with shifting disabled, so the
            // new page is loaded while the fresh set stays centred.
            SelectedCalendarPage = newSelectedPage;

            _isShiftEnabled = true;
            OnPropertyChanged(nameof(RefreshNeeded));
        }

        /// <summary>
        /// Each page receives the shared data source list and the subclass callbacks for permission
        /// owners, record selection, navigation and colouring.
        /// </summary>
        private CalendarPageViewModel CreatePageViewModel(DateTime firstDayOfCurrentWeek)
        {
            return new CalendarPageViewModel(firstDayOfCurrentWeek, IsWeeklyView, _dataSources, _publicHolidayProvider,
                Session, OwnerForm, _imageProviders, _rowHeightProvider, _radialMenuViewModelFactory, WindowManager,
                GetPermissionOwners, OnRecordSelected, NavigatesToRecord, GetDrawableItemColor);
        }

        /// <summary>
        /// Each access to these command properties builds a new command instance.
        /// </summary>
        public ICommand NextPageSelected => new SimpleCommand(OnNextPageSelected);

        public ICommand PreviousPageSelected => new SimpleCommand(OnPreviousPageSelected);

        private void OnNextPageSelected()
        {
            SelectedCalendarPage = NextCalendarPage;
        }

        private void OnPreviousPageSelected()
        {
            SelectedCalendarPage = PreviousCalendarPage;
        }

        /// <summary>
        /// Reloads the selected page and its neighbours. Then, unless a rebuild is in progress, it
        /// shifts pages when the selection is fewer than three pages from either end.
        /// </summary>
        protected virtual void OnSelectedPageChanged()
        {
            ReloadPages();
            if (_isShiftEnabled)
            {
                if (NeedsPagesAtBegin || NeedsPagesAtEnd)
                {
                    CreateNewPages();
                }
            }
        }

        /// <summary>
        /// With seven pages the centre index is 3, so indexes 0 to 2 need pages added before the
        /// selection.
        /// </summary>
        private bool NeedsPagesAtBegin => CalendarPageViewModels.IndexOf(SelectedCalendarPage) < PRELOAD_DATE_SIZE;

        /// <summary>
        /// With seven pages, index 4 gives 4 + 3 &gt; 6, so indexes 4 to 6 need pages added after
        /// the selection.
        /// </summary>
        private bool NeedsPagesAtEnd => CalendarPageViewModels.IndexOf(SelectedCalendarPage) + PRELOAD_DATE_SIZE > CalendarPageViewModels.Count - 1;

        /// <summary>
        /// Only one side is extended per call, and the beginning takes precedence.
        /// </summary>
        private void CreateNewPages()
        {
            DisableAnimation = false;
            if (NeedsPagesAtBegin)
            {
                CreateCalendarPagesAtBegin();
            }
            else
            {
                CreateCalendarPagesAtEnd();
            }
            DisableAnimation = true;
        }

        /// <summary>
        /// Adds the missing pages after the last page and drops the same number from the front, so
        /// the count stays the same and the selection returns to the centre. Example: with index 4
        /// selected out of seven pages, 3 - (6 - 4) = 1 page is added and one removed, which moves
        /// the selection to index 3.
        /// </summary>
        private void CreateCalendarPagesAtEnd()
        {
            var firstDateOfLastPage = CalendarPageViewModels.Last().FirstDate;
            var numberOfCreatedPages = PRELOAD_DATE_SIZE -
                                       (CalendarPageViewModels.Count - 1 - CalendarPageViewModels.IndexOf(SelectedCalendarPage));
            for (var i = 1; i <= numberOfCreatedPages; i++)
            {
                var firstDate = firstDateOfLastPage.AddDays(NumberOfDisplayedDays * i);
                var view = CreatePageViewModel(firstDate);
                CalendarPageViewModels.Add(view);
                CalendarPageViewModels.RemoveAt(0);
            }
        }

        /// <summary>
        /// Counterpart of CreateCalendarPagesAtEnd: with index 2 selected, 3 - 2 = 1 page is
        /// inserted one step before the first page and the last page is removed, which moves the
        /// selection to index 3.
        /// </summary>
        private void CreateCalendarPagesAtBegin()
        {
            var firstDateOfFirstPage = CalendarPageViewModels.First().FirstDate;
            var numberOfCreatedPages = PRELOAD_DATE_SIZE - CalendarPageViewModels.IndexOf(SelectedCalendarPage);
            for (var i = 1; i <= numberOfCreatedPages; i++)
            {
                var firstDate = firstDateOfFirstPage.AddDays(-NumberOfDisplayedDays * i);
                var view = CreatePageViewModel(firstDate);
                CalendarPageViewModels.Insert(0, view);
                CalendarPageViewModels.Remove(CalendarPageViewModels.Last());
            }
        }

        /// <summary>
        /// Normalises the date to its page start and rebuilds only when that differs from the
        /// current page, so jumping to a date within the shown page does nothing.
        /// </summary>
        private void GoToDate(DateTime selectedDate)
        {
            var firstDayOfCurrentWeek = GetFirstDayOfCurrentPage(selectedDate);
            if (FirstDateOfSelectedPage != firstDayOfCurrentWeek)
            {
                RecreateCalendarPagesForDate(firstDayOfCurrentWeek);
            }
        }

        public ICommand GoToTodayCommand => new SimpleCommand(GoToToday);

        public ICommand ShowDatePickerCommand => new SimpleCommand(ShowDatePicker);

        private void GoToToday()
        {
            GoToDate(DateTimeInfoProvider.Today);
        }

        private void ShowDatePicker()
        {
            // The picker starts at today; OK jumps to whatever date is selected when it is
            // pressed.
            var datePicker = new DatePickerViewModel(DateTimeInfoProvider.Today);
            var okButton = new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive,
                () => GoToDate(datePicker.SelectedDate));
            var buttons = new DialogPopupButton[] { okButton, new DialogPopupCloseButton() };

            var popup = PopupViewModelFactory.CreateFromWidget(datePicker, null, Strings.CalendarJumpToDatePopupLabel, buttons);
            popup.WidthRatio = 0.9f;
            WindowManager.ShowPopup(popup);
        }

        public ICommand OnViewModeChangedCommand => new SimpleCommand(ToggleIsWeeklyView);

        protected void AddToolbarSwitchViewButton()
        {
            _switchViewButtonViewModel =
                AddToolbarTextButton(Alignment.LEFT, string.Empty, OnViewModeChangedCommand);
        }
        /// <summary>
        /// Stores the configured mode and recomputes week view from it and the current display
        /// class, which rebuilds the pages.
        /// </summary>
        protected void SetViewMode(CalendarViewMode? viewMode) 
        {
            _viewMode = viewMode;
            UpdateIsWeeklyView(WindowManager.CurrentDisplayClass);
        }

        private void ToggleIsWeeklyView()
        {
            IsWeeklyView = !IsWeeklyView;
        }

        /// <summary>
        /// Rebuilds the pages for the new mode around the current page's first date, or around
        /// today if there is none. If that date lies in today's week, today is used instead, so
        /// switching to day view while the current week is shown opens today rather than the week's
        /// first day.
        /// </summary>
        private void ViewModeChanged()
        {
            UpdateSwitchViewButtonCaption();
            var selectedDate = FirstDateOfSelectedPage ?? DateTimeInfoProvider.Today;
            if (IsDayInCurrentWeek(selectedDate))
            {
                selectedDate = DateTimeInfoProvider.Today;
            }

            RecreateCalendarPagesForDate(GetFirstDayOfCurrentPage(selectedDate));
        }

        protected void UpdateSwitchViewButtonCaption()
        {
            if (_switchViewButtonViewModel == null)
            {
                return;
            }
            // The caption names the mode that the button switches to, not the current mode.
            _switchViewButtonViewModel.Caption = IsWeeklyView ? Strings.CalendarSwitchToDay : Strings.CalendarSwitchToWeek;
        }

        protected bool IsDayInCurrentWeek(DateTime dateTime)
        {
            // Compares the week starts computed by GetFirstDayOfWeek, so any two dates in the same
            // week are equal here whatever their time of day.
            return dateTime.Date.GetFirstDayOfWeek() == DateTimeInfoProvider.Today.GetFirstDayOfWeek();
        }

        /// <summary>
        /// Week view maps a date to the start of its week; day view only strips the time, so the
        /// date itself becomes the page.
        /// </summary>
        protected DateTime GetFirstDayOfCurrentPage(DateTime selectedDate)
        {
            return IsWeeklyView ? selectedDate.Date.GetFirstDayOfWeek() : selectedDate.Date;
        }

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            UpdateHeaderVisibility(newDisplayClass);
            UpdateIsWeeklyView(newDisplayClass);
        }

        private CalendarViewMode? _viewMode;

        /// <summary>
        /// Week view needs a display that is not Small and a view mode other than Day. An unset
        /// mode counts as not Day, so a larger display defaults to week view.
        /// </summary>
        private void UpdateIsWeeklyView(DisplayClass displayClass)
        {
            IsWeeklyView = displayClass != DisplayClass.Small && _viewMode != CalendarViewMode.Day;
        }

        public ICommand ShowRecordTypeFilterPopupCommand => new SimpleCommand(ShowTypeFilterSelector);

        /// <summary>
        /// Lists the main type first, then the public holidays switch, then the other readable
        /// types excluding the main type. Each entry starts checked when it is in the current
        /// filter.
        /// </summary>
        private void ShowTypeFilterSelector()
        {
            var selectorViewModel = new CalendarTypeSelectorViewModel(DefinitionRepository.ObjectTypes);
            if (MainObjectType != null)
            {
                selectorViewModel.AddObjectType(MainObjectType.Name, _selectedObjectTypeNames.Contains(MainObjectType.Name));
            }
            selectorViewModel.AddShowPublicHolidaysItem(ShowPublicHolidays);

            foreach (var objectTypeName in GetAvailableObjectTypeNames().Where(x => x != MainObjectType?.Name))
            {
                selectorViewModel.AddObjectType(objectTypeName, _selectedObjectTypeNames.Contains(objectTypeName));
            }

            var okButton = new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive,
                () => { CalendarTypeFilterSelected(selectorViewModel); });
            var buttons = new DialogPopupButton[] { okButton, new DialogPopupCloseButton() };

            var popup = PopupViewModelFactory.CreateFromWidget(selectorViewModel, null,
                Strings.CalendarFilterPopupCaption, buttons);
            WindowManager.ShowPopup(popup);
        }

        public ICommand CreateNewRecordCommand => new AsyncCommand(CreateNewRecordAsync);

        /// <summary>
        /// Called from InitializeHeader once both toolbars exist; subclasses add their buttons here
        /// with the AddToolbar helpers.
        /// </summary>
        protected abstract void InitializeToolbar();

        protected abstract IReadOnlyCollection<IPermissionObject> GetPermissionOwners();

        protected abstract void OnRecordSelected(ICoreDataObject selectedDataObject);

        protected abstract bool NavigatesToRecord(ICoreDataObject selectedDataObject);

        protected abstract DrawableItemColors GetDrawableItemColor(DrawableRecordBase drawableRecord);

        protected abstract Task CreateNewRecordAsync();

        /// <summary>
        /// Lazily yields the main type and any additional types from the definition, with Union
        /// removing duplicates. Only types that the repository knows and that can be read are kept.
        /// </summary>
        protected IEnumerable<ObjectTypeName> GetAvailableObjectTypeNames()
        {
            IEnumerable<ObjectTypeName> definedObjectTypes =
                MainObjectType != null
                    ? new[] { MainObjectType.Name }
                    : Enumerable.Empty<ObjectTypeName>();
            if (Definition.AdditionalObjectTypes != null)
            {
                definedObjectTypes = definedObjectTypes.Union(Definition.AdditionalObjectTypes.Select(objectType => objectType.Value.Name));
            }
            foreach (var definedObjectType in definedObjectTypes)
            {
                IObjectTypeDefinition objectTypeDefinition;
                if (DefinitionRepository.ObjectTypes.TryGetObjectTypeDefinition(definedObjectType, out objectTypeDefinition) && objectTypeDefinition.CanRead)
                {
                    yield return definedObjectType;
                }
            }
        }

        /// <summary>
        /// Hook called after the filter popup's choices are applied and before the pages reload; it
        /// does nothing by default.
        /// </summary>
        protected virtual void OnObjectTypeFilterChanged(IReadOnlyCollection<ObjectTypeName> selectedObjectTypeNames, bool showPublicHolidays)
        {
        }

        /// <summary>
        /// Creates a data source for each name and drops names for which the factory returns null.
        /// The list is cleared and refilled rather than replaced, so pages built earlier still hold
        /// the same list object.
        /// </summary>
        protected void SetObjectTypeNameFilter(IReadOnlyCollection<ObjectTypeName> objectTypeNames)
        {
            _selectedObjectTypeNames = objectTypeNames;
            var dataSources = _selectedObjectTypeNames.Select(objectTypeName => _calendarDataSourceFactory.Create(objectTypeName)).Where(dataSource => dataSource != null);
            _dataSources.Clear();
            _dataSources.AddRange(dataSources);
        }

        /// <summary>
        /// Applies the popup's choices: the checked type names become the filter, and the holidays
        /// item sets ShowPublicHolidays, or false if that item is absent. The subclass hook then
        /// sees both, and the pages reload.
        /// </summary>
        private void CalendarTypeFilterSelected(CalendarTypeSelectorViewModel selectorViewModel)
        {
            var selectedObjectTypeNames = selectorViewModel.Items.OfType<ObjectTypeSelectorItemViewModel>().Where(filterItem => filterItem.Selected).Select(filterItem => filterItem.ObjectType.Name).ToList();
            SetObjectTypeNameFilter(selectedObjectTypeNames);
            var showPublicHolidaysModel = selectorViewModel.Items.OfType<CalendarPublicHolidaysItemSelectorViewModel>().FirstOrDefault();
            ShowPublicHolidays = showPublicHolidaysModel != null && showPublicHolidaysModel.Selected;
            OnObjectTypeFilterChanged(selectedObjectTypeNames, ShowPublicHolidays);
            ReloadPages();
        }

        /// <summary>
        /// The subclass handler runs without being awaited, so the tap event returns at once.
        /// </summary>
        private void SelectedCalendarPageOnDoubleTapped(DoubleTappedOnCalendarEventArgs eventArgs)
        {
            var dateTime = eventArgs.DateTime;
            OnDateDoubleTappedAsync(dateTime, eventArgs.WholeDay).Forget();
        }

        protected abstract Task OnDateDoubleTappedAsync(DateTime startTime, bool wholeDay);

        /// <summary>
        /// If no page is selected, reselects the page whose first date matches the remembered one,
        /// then reloads.
        /// </summary>
        public override void OnShownAgain()
        {
            if (SelectedCalendarPage == null)
            {
                SelectedCalendarPage = CalendarPageViewModels.FirstOrDefault(page => page.FirstDate == FirstDateOfSelectedPage);
            }
            ReloadPages();
        }

        protected void ReloadPages()
        {
            ReloadAsync().Forget();
        }

        /// <summary>
        /// Downloads items for the selected page and both neighbours in parallel inside the
        /// progress wrapper. At either end of the collection a neighbour is the selected page
        /// itself, so that page is requested twice.
        /// </summary>
        public override async Task ReloadAsync()
        {
            await ExecuteWithProgressAsync(async () =>
            {
                await Task.WhenAll(SelectedCalendarPage?.DownloadCalendarItems(ShowPublicHolidays), PreviousCalendarPage?.DownloadCalendarItems(ShowPublicHolidays), NextCalendarPage?.DownloadCalendarItems(ShowPublicHolidays));
            });
        }

        /// <summary>
        /// Clears and drops the page collection; afterwards the neighbour getters return null and
        /// RecreateCalendarPagesForDate returns early.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();
            CalendarPageViewModels.Clear();
            CalendarPageViewModels = null;
        }
    }
}

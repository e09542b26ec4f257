/*
 * Builds a day-based cockpit that turns each active section from the section provider into
 * mass-data context items and one child widget per section, all sharing a context it creates
 * itself. Initialize must run before ApplyContext, which applies that own context instead of the
 * one passed in and hooks its progress tracker into the owning form's tracker. The displayed date
 * drives the header caption and the date of every context item. Moving the date reloads the items,
 * while refresh and reload call RefreshAsync on them, with backend errors passed to the general
 * exception handler. OnUnload undoes the tracker registration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

#nullable enable

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public class CockpitViewModel : CompositeWidgetViewModel, IHeaderProviderWidgetViewModel
    {
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly ICockpitSectionProvider _cockpitSectionProvider;
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IDateFormatter _dateFormatter;
        private readonly IFeatureSet _featureSet;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly IBackend _backend;
        private readonly IContextFactory _contextFactory;

        /// <summary>
        /// The header content keeps a fixed caption taken from the in-app cockpit name; the date
        /// caption goes to the separate title widget held in HeaderTitle.
        /// </summary>
        private readonly CustomHeaderContent _headerContent = new CustomHeaderContent(Strings.InAppCockpitName);

        /// <summary>
        /// Stays null until ApplyContext finds a title widget in the form header; while it is null,
        /// date changes do not touch any caption.
        /// </summary>
        private TitleViewModel? _headerTitle;
        private bool _isRefreshing = false;

        /// <summary>
        /// The feature flag is read on each access, so it can change between refreshes;
        /// RefreshAsync does nothing while it is false.
        /// </summary>
        public bool IsRefreshable => _featureSet.RefreshCockpit.IsAvailable;


        /// <summary>
        /// Built in Initialize from the entries of all active sections and null before that; the
        /// members that use it with ! expect Initialize to have run.
        /// </summary>
        internal IContext? CustomContext { get; private set; }

        /// <summary>
        /// Filled only in Initialize, in section order; date changes and refreshes walk this list
        /// one item at a time.
        /// </summary>
        internal readonly List<ICockpitMassDataContextItem> ContextItems = new List<ICockpitMassDataContextItem>();
        /// <summary>
        /// Starts at today's date, which is the date handed to the context items when Initialize
        /// creates them.
        /// </summary>
        private DateTime _displayedDate = DateTime.Today;

        public DateTime DisplayedDate
        {
            get => _displayedDate;
            // Changing the day renames the header, starts reloading every item without waiting,
            // and clears any refresh indicator; backend errors of that reload go to the error handler.
            set
            {
                _displayedDate = value;
                UpdateHeaderTitle();
                UpdateDisplayDateOfChildren().Forget();
                IsRefreshing = false;
            }
        }


        public CockpitViewModel(ICoreDataObjectFactory coreDataObjectFactory,
            IFieldResolverService fieldResolverService,
            ICockpitSectionProvider cockpitSectionProvider,
            IWidgetViewModelFactory widgetViewModelFactory,
            IDateFormatter dateFormatter,
            IGeneralExceptionHandler generalExceptionHandler,
            IFeatureSet featureSet,
            IBackend backend,
            IContextFactory contextFactory)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _fieldResolverService = fieldResolverService;
            _cockpitSectionProvider = cockpitSectionProvider;
            _widgetViewModelFactory = widgetViewModelFactory;
            _dateFormatter = dateFormatter;
            _featureSet = featureSet;
            _generalExceptionHandler = generalExceptionHandler;
            _backend = backend;
            _contextFactory = contextFactory;
            // The command starts RefreshAsync without awaiting it, so it returns at once and
            // IsRefreshing reports the progress.
            RefreshCommand = new SimpleCommand(() => RefreshAsync().Forget());
        }

        public override void Initialize()
        {
            base.Initialize();

            List<ContextEntry> contextEntries = new List<ContextEntry>();
            List<WidgetDefinition> definitions = new List<WidgetDefinition>();
            // Inactive sections get neither context items nor a widget.
            foreach (var cockpitSection in _cockpitSectionProvider.Sections)
            {
                if (cockpitSection.IsActive)
                {
                    // The number comes from the count of entries added so far, not from the
                    // section index: if the first active section yields two items, the next active
                    // section's base name is massData3.
                    string baseContextItemName = $"massData{contextEntries.Count + 1}";
                    foreach (var contextItem in CreateSectionContextItems(baseContextItemName, cockpitSection))
                    {
                        ContextItems.Add(contextItem);
                        contextEntries.Add(new ContextEntry(contextItem.Name, contextItem, false));
                    }
                    // The section's widget definition refers to its items by the same base name,
                    // which ties the child widget to its data in the shared context.
                    definitions.Add(cockpitSection.CreateWidgetDefinition(baseContextItemName));
                }
            }

            // Must come after the loop so the context holds every entry, and before child
            // creation, which passes CustomContext to the widget factory.
            CustomContext = _contextFactory.CreateContext(contextEntries);
            
            foreach (WidgetDefinition listDefinition in definitions)
            {
                WidgetViewModel listViewModel = CreateWidgetViewModel(listDefinition);
                AddChild(listViewModel);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            // With no context items the form shows an error message, but the method still goes on
            // and applies the empty context.
            if (ContextItems.Count == 0)
            {
                AddNoTypesConfiguredLabel();
            }


            // For correct calculation of progress of tracker
            HeaderTitle = OwnerForm!.Header.FindWidgetByType<TitleViewModel>();
            // Paired with the unregistration in OnUnload.
            OwnerForm!.ProgressTracker.RegisterSubTracker(CustomContext!.ProgressTracker);
            // The context argument is not used; the children are bound to the cockpit's own
            // context.
            await base.ApplyContext(CustomContext);
        }

        private void AddNoTypesConfiguredLabel()
        {
            OwnerForm!.ShowErrorMessage(Strings.ErrorNoVisibleObjectTypeForCockpit);
        }

        public IHeaderContent? HeaderContent => _headerContent;

        private TitleViewModel? HeaderTitle
        {
            get => _headerTitle;
            set
            {
                _headerTitle = value;
                // Lets the caption show the current date as soon as the title widget is found.
                UpdateHeaderTitle();
            }
        }

        private void UpdateHeaderTitle()
        {
            // Formats only the date part, in the long form; does nothing until HeaderTitle is set.
            if (HeaderTitle != null)
                HeaderTitle.Caption = _dateFormatter.FormatDateTime(DisplayedDate, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Long);
        }

        public ICommand RefreshCommand { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                // Raises a change notification on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        protected async Task RefreshAsync()
        {
            if (!IsRefreshable)
            {
                return;
            }

            try
            {
                IsRefreshing = true;
                await RefreshData();
            }
            finally
            {
                // The finally block also clears the flag when RefreshData throws something other
                // than a BackendException.
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Each read returns a new command object; AddDays crosses month and year ends, and the
        /// change goes through the DisplayedDate setter.
        /// </summary>
        public ICommand NextDayCommand => new SimpleCommand(NextDay);

        private void NextDay() => DisplayedDate = DisplayedDate.AddDays(1);

        public ICommand PreviousDayCommand => new SimpleCommand(PreviousDay);

        private void PreviousDay() => DisplayedDate = DisplayedDate.AddDays(-1);


        /// <summary>
        /// Passes the current _displayedDate, so the items start on the date in effect when
        /// Initialize runs.
        /// </summary>
        private IEnumerable<ICockpitMassDataContextItem> CreateSectionContextItems(string baseContextItemName, CockpitSectionViewModel cockpitSection)
        {
            return cockpitSection.CreateInitialitzedContextItems(
                baseContextItemName, 
                _coreDataObjectFactory, 
                _fieldResolverService, 
                _displayedDate, 
                _backend);
        }

        private WidgetViewModel CreateWidgetViewModel(WidgetDefinition embeddedListDefinition)
        {
            // Uses OwnerForm and CustomContext, so it needs an owner form and a finished context
            // build.
            return _widgetViewModelFactory.CreateWidgetViewModel(embeddedListDefinition, OwnerForm!, CustomContext!);
        }


        private async Task UpdateDisplayDateOfChildren()
        {
            try
            {
                // Items load one after another; a BackendException stops the loop, so the items
                // after the failing one are not loaded in that pass.
                foreach (var contextItem in ContextItems)
                {
                    contextItem.Reset();
                    contextItem.DisplayedDate = DisplayedDate;
                    await contextItem.LoadAsync();
                }
            }
            catch (BackendException e)
            {
                _generalExceptionHandler.HandleOnLoad(e);
            }
        }

        private async Task RefreshData()
        {
            try
            {
                // Same order and error behaviour as a date change, but the items keep their date
                // and call RefreshAsync instead of LoadAsync.
                foreach (var contextItem in ContextItems)
                {
                    contextItem.Reset();
                    await contextItem.RefreshAsync();
                }
            }
            catch (BackendException e)
            {
                _generalExceptionHandler.HandleOnLoad(e);
            }
        }

        public override async Task ReloadAsync()
        {
            // Skips the feature flag check and does not set IsRefreshing; errors are handled
            // inside RefreshData.
            await RefreshData();
        }

        public override void OnUnload()
        {
            // Both checks let unloading run when Initialize or ApplyContext never ran, skipping
            // the tracker removal.
            if (OwnerForm != null && CustomContext != null)
                OwnerForm.ProgressTracker.UnregisterSubTracker(CustomContext.ProgressTracker);
            CustomContext?.OnUnload();
            base.OnUnload();
        }
    }
}

/*
 * Runs one searchable tab page of selectable permission owners. It keeps the unfiltered items from
 * the constructor in FullList and exposes a filtered Items collection that is rebuilt on the main
 * thread by FilterItems. Each SearchTerm change restarts a 500 ms delayed executor that ends in
 * DoSearch and then FilterItems, while ApplyContext filters at once and then disables the current
 * user's selected item and every DisabledGuids entry. The constructor's preselected GUIDs are
 * applied on the first filter and then dropped. CheckConflictsForSubsetOfListItems lets conflict
 * checks run only for a range of the filtered Items.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    using Core.Base.Interface;
    using Core.Base.Session;
    using Core.Framework.Common;
    using Core.Framework.Common.Executable;
    using Core.Framework.Common.Threading;
    using Core.Framework.Context;
    using Core.Framework.Data;
    using Core.Framework.Widget;
    using Core.Framework.Widget.List.Scrolling;
    using ConflictChecking;
    using DSL.Model.Data;
    using VelreRa.Util;
    using System;
    using System.Collections.Generic;
    using Base.Resource.Strings;
    using Core.DSL.ViewModel.Data.Util;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using LorleRix.DomainEntity;
    using System.Diagnostics.CodeAnalysis;

    public class PermissionSelectorPageViewModel : WidgetViewModel
    {
        /// <summary>
        /// MatchSearchTerm treats shorter terms as matching everything, so typing "a" still shows
        /// the whole list.
        /// </summary>
        internal const int MINIMUM_LETTERS_BEFORE_SEARCH = 2;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ISession _session;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        /// <summary>
        /// ApplyInitialSelection reads this and then sets it to null, so the preselection happens
        /// once even though FilterItems runs on every search.
        /// </summary>
        private IReadOnlyList<GUID> _initialSelectedOwnerGuids;
        private readonly IParticipantSelectorConfig _participantSelectorConfig;
        private readonly IDelayedExecutor _delayedExecutor;
        private readonly ICoreDataObject _coreDataObject;
        private string _searchTerm;
        private string _searchNoResultsMessage;
        private bool _searchNoResultsMessageVisible;
        private const int DELAY_SEARCH_MSECS = 500;
        public string TabText { get; set; }
        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        public IScrollHandler ScrollHandler { get; }
        /// <summary>
        /// Items is rebuilt from this list on every filter with the same item objects, so selection
        /// and enabled state survive filtering.
        /// </summary>
        public List<PermissionSelectorItemViewModel> FullList { get; } = new List<PermissionSelectorItemViewModel>();

        private ObservableCollection<PermissionSelectorItemViewModel> _items =
            new ObservableCollection<PermissionSelectorItemViewModel>();

        /// <summary>
        /// The setter swaps in a whole new collection and raises the change notification instead of
        /// changing the existing collection in place.
        /// </summary>
        public ObservableCollection<PermissionSelectorItemViewModel> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged();
            }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // Assigning the value already held schedules no search.
                if (_searchTerm == value) return;
                _searchTerm = value;
                // The search itself runs later through DoSearch once the delay passes; rapid
                // typing keeps resetting it.
                _delayedExecutor.ExecuteDelayed();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of these properties builds a new command instance.
        /// </summary>
        public ICommand ClearSearchCommand => new SimpleCommand(ClearSearch);
        public ICommand ItemSelected => new SimpleCommand<PermissionSelectorItemViewModel>(DataObjectSelected);

        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public IReadOnlyList<GUID> DisabledGuids { get; set; } = Array.Empty<GUID>();

        public string SearchNoResultsMessage
        {
            get => _searchNoResultsMessage;
            set
            {
                _searchNoResultsMessage = value;
                OnPropertyChanged();
            }
        }

        public bool SearchNoResultsMessageVisible
        {
            get => _searchNoResultsMessageVisible;
            set
            {
                _searchNoResultsMessageVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only read by ApplyContext, which disables the current user's item when this is true.
        /// </summary>
        public bool ShouldDisableCurrentUser { private get; set; }

        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public bool ConflictCheckingAllowed { get; set; }

        public PermissionSelectorPageViewModel(
            bool conflictCheckingAllowed,
            ICoreDataObject coreDataObject,
            IReadOnlyList<GUID> selectedOwnerGuids,
            IMainThreadDispatcher mainThreadDispatcher,
            IEnumerable<PermissionSelectorItemViewModel> permissionSelectorItemViewModels,
            ISession session,
            IParticipantSelectorConfig participantSelectorConfig,
            IDelayedExecutorFactory delayedExecutorFactory,
            ICrossDispatcher crossDispatcher,
            IPermissionConflictChecker permissionConflictChecker,
            ITimerFactory timerFactory)
        {
            _coreDataObject = coreDataObject;
            _initialSelectedOwnerGuids = selectedOwnerGuids;
            _mainThreadDispatcher = mainThreadDispatcher;
            _session = session;
            _crossDispatcher = crossDispatcher;
            _permissionConflictChecker = permissionConflictChecker;

            _participantSelectorConfig = participantSelectorConfig;
            // DoSearch is bound as the delayed action here, so every later SearchTerm change ends
            // in FilterItems.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);

            ConflictCheckingAllowed = conflictCheckingAllowed;

            FullList.AddRange(permissionSelectorItemViewModels);
            // The handler gets this page and is disposed in OnUnload.
            ScrollHandler = new PermissionOwnerListScrollHandler(timerFactory, this);
        }

        /// <summary>
        /// The cancellation token is ignored, and filtering runs synchronously before a completed
        /// task is returned.
        /// </summary>
        private Task DoSearch(CancellationToken cancellationToken)
        {
            SearchNoResultsMessageVisible = false;
            FilterItems();
            return Task.FromResult(0);
        }

        [SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Global")]
        public void CheckConflictsForSubsetOfListItems(int startIndex, int endIndex)
        {
            if (IsUnloaded)
            {
                return;
            }

            // The range is inclusive and indexes the filtered Items, not FullList: startIndex 3
            // and endIndex 5 give Skip(3).Take(3), which is items 3, 4 and 5. An endIndex below
            // startIndex yields no items.
            var itemsInRange = Items.Skip(startIndex).Take(endIndex - startIndex + 1);

            if (ConflictCheckingAllowed)
            {
                // The call is not awaited, and progress goes to the owner form's progress tracker.
                _permissionConflictChecker.UpdateConflictsAsync(_coreDataObject, itemsInRange, OwnerForm.ProgressTracker);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // DisableCurrentUser below only acts on a selected item, so it relies on the
            // preselection that FilterItems applies.
            FilterItems();
            if (ShouldDisableCurrentUser)
            {
                DisableCurrentUser();
            }
            DisableDisabledGuids();
        }

        /// <summary>
        /// Marks each FullList item whose GUID is in the initial list as selected. The null check
        /// together with the reset at the end turns every later call into a no-op.
        /// </summary>
        private void ApplyInitialSelection()
        {
            if (_initialSelectedOwnerGuids == null)
            {
                return;
            }

            foreach (var item in _initialSelectedOwnerGuids)
            {
                Select(item);
            }

            _initialSelectedOwnerGuids = null;
        }

        /// <summary>
        /// Looks items up in FullList rather than Items, so entries hidden by the current filter
        /// are disabled too. GUIDs without a matching item are skipped, and nothing here enables an
        /// item again.
        /// </summary>
        private void DisableDisabledGuids()
        {
            foreach (var initiallyDisabledGuid in DisabledGuids)
            {
                var relevantViewModel = FindViewModelFor(initiallyDisabledGuid);

                if (relevantViewModel != null)
                {
                    relevantViewModel.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Only a selected current-user item is disabled. The user then cannot deselect themselves,
        /// but an unselected current user stays selectable.
        /// </summary>
        private void DisableCurrentUser()
        {
            var viewModel = CurrentUserItemViewModel();
            if (viewModel != null && viewModel.IsSelected)
            {
                viewModel.IsEnabled = false;
            }
        }

        private PermissionSelectorItemViewModel CurrentUserItemViewModel()
        {
            return FindViewModelFor(_session.Owner.Guid);
        }

        /// <summary>
        /// Returns the first item whose object GGUID equals the argument, or null if none does.
        /// </summary>
        private PermissionSelectorItemViewModel FindViewModelFor(GUID gguid)
        {
            return FullList.FirstOrDefault(
                permissionSelectorItemViewModel => permissionSelectorItemViewModel.Object.GGUID == gguid);
        }

        /// <summary>
        /// Unlike FindViewModelFor, this selects every item carrying the GUID, so duplicates are
        /// all selected.
        /// </summary>
        private void Select(GUID gguid)
        {
            foreach (var item in FullList)
            {
                if (item.Object.GGUID.Equals(gguid))
                {
                    item.IsSelected = true;
                }
            }
        }

        public virtual void ClearSearch()
        {
            SearchTerm = string.Empty;
        }

        /// <summary>
        /// Hands the toggle to the item's own command and does nothing when that command is missing
        /// or cannot execute.
        /// </summary>
        private void DataObjectSelected(PermissionSelectorItemViewModel item)
        {
            if (item.SwitchSelectionCommand != null && item.SwitchSelectionCommand.CanExecute(null))
            {
                item.SwitchSelectionCommand.Execute(null);
            }
        }

        private void FilterItems()
        {
            var searchTermMatcher = new SearchTermMatcher(SearchTerm);
            // The query is lazy and is only evaluated when the new ObservableCollection is built
            // inside the dispatcher callback. That happens after ApplyInitialSelection, so
            // ShouldShow's IsSelected test already sees the preselected items.
            var items = FullList
                .Where(item => ShouldShow(item) && MatchSearchTerm(item, searchTermMatcher));

            _mainThreadDispatcher.Invoke(() =>
            {
                ApplyInitialSelection();
                Items = new ObservableCollection<PermissionSelectorItemViewModel>(items);
                DisableDisabledGuids();
                // The message appears only when a non-empty term leaves no items, for example "zz"
                // matching no caption or description.
                SearchNoResultsMessageVisible = !Items.Any() && !string.IsNullOrEmpty(SearchTerm);
                if (SearchNoResultsMessageVisible)
                {
                    SearchNoResultsMessage = GetNoResultMessage(SearchTerm);
                }
            });
        }

        private bool MatchSearchTerm(PermissionSelectorItemViewModel permissionsItemViewModel,
            SearchTermMatcher searchTermMatcher)
        {
            // Empty, whitespace-only and one-letter terms skip the matcher entirely.
            if (string.IsNullOrWhiteSpace(SearchTerm) ||
                SearchTerm.Length < MINIMUM_LETTERS_BEFORE_SEARCH)
            {
                return true;
            }

            return
                searchTermMatcher.DoesMatchSearchTerm(permissionsItemViewModel.Caption) ||
                searchTermMatcher.DoesMatchSearchTerm(permissionsItemViewModel.Description);
        }

        /// <summary>
        /// Applies two hide rules before any text match, based on the owner id and on whether the
        /// object is enabled.
        /// </summary>
        private bool ShouldShow(PermissionSelectorItemViewModel item)
        {
            // We need to include the user group 'public/everybody' because it's
            // required in some lists (e.g. window groups)
            if (!_participantSelectorConfig.ShowAllPublic && item.OwnerOid == 0) return false;

            // A disabled owner object stays visible only while it is selected, so existing
            // selections are not hidden.
            if (!item.Object.Enabled && !item.IsSelected) return false;

            return true;
        }

        private string GetNoResultMessage(string searchTerm) =>
            SearchUtils.CreateNoSearchResultMessage(searchTerm);

        /// <summary>
        /// Disposes the scroll handler before the base unload.
        /// </summary>
        public override void OnUnload()
        {
            ScrollHandler.Dispose();
            base.OnUnload();
        }
    }
}

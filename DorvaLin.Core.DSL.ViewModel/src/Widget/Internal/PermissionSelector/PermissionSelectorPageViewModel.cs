/*
 * One tab of a permission selector. It keeps the complete list of item view models in FullList and
 * exposes a filtered copy in Items. Changing SearchTerm schedules DoSearch through a delayed
 * executor with a 500 ms delay. Both DoSearch and ApplyContext run FilterItems, which matches
 * items on the calling thread and then, through the main thread dispatcher, replaces Items,
 * applies the context's selection and disables the listed GUIDs. The scroll handler created here
 * calls back into CheckConflictsForSubsetOfListItems for the visible rows.
 */
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.Backend.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionSelectorPageViewModel : WidgetViewModel
    {
        #region Constants

        /// <summary>
        /// Search terms shorter than this, such as a single letter, match every item.
        /// </summary>
        internal const int MINIMUM_LETTERS_BEFORE_SEARCH = 2;

        private const int DELAY_SEARCH_MSECS = 500;

        #endregion

        #region Members & Private Properties

        /// <summary>
        /// Each filter run replaces this collection as a whole rather than editing it in place.
        /// </summary>
        private ObservableCollection<PermissionSelectorItemViewModel> _items = new ObservableCollection<PermissionSelectorItemViewModel>();

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        private readonly ISession _session;

        private readonly ITaskExecutor _taskExecutor;

        private readonly IPermissionConflictChecker _permissionConflictChecker;

        /// <summary>
        /// ApplyContext sets this and the next filter run clears it, so the context's selection is
        /// applied only once.
        /// </summary>
        private MassDataContextItem _primaryContextItem;

        private readonly IParticipantSelectorConfig _participantSelectorConfig;

        private readonly IDelayedExecutor _delayedExecutor;

        private readonly ICoreDataObject _coreDataObject;

        #endregion

        #region Properties

        public TranslationProperty TabText { get; set; }

        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        public IScrollHandler ScrollHandler { get; }

        public ObservableCollection<PermissionSelectorItemViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// This list is never replaced. Selection and disabling search it rather than Items, so
        /// entries hidden by the search are still found.
        /// </summary>
        public List<PermissionSelectorItemViewModel> FullList { get; } = new List<PermissionSelectorItemViewModel>();

        /// <summary>
        /// Items with these GUIDs are disabled after each filter run and each context apply. GUIDs
        /// with no matching item are skipped.
        /// </summary>
        public List<GUID> DisabledGuids { get; set; } = new List<GUID>();

        private string _searchTerm;

        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
            set
            {
                // Only a real change schedules a search, so setting the same text again does
                // nothing.
                if (_searchTerm != value)
                {
                    _searchTerm = value;
                    _delayedExecutor.ExecuteDelayed();
                    OnPropertyChanged("SearchTerm");
                }
            }
        }

        public ICommand ClearSearchCommand
        {
            get { return new SimpleCommand(ClearSearch); }
        }

        private string _searchNoResultsMessage;
        private bool _searchNoResultsMessageVisible;

        public ICommand ItemSelected
        {
            get { return new SimpleCommand<PermissionSelectorItemViewModel>(DataObjectSelected); }
        }

        public string SearchNoResultsMessage
        {
            get { return _searchNoResultsMessage; }
            set
            {
                _searchNoResultsMessage = value;
                OnPropertyChanged("SearchNoResultsMessage");
            }
        }

        public bool SearchNoResultsMessageVisible
        {
            get { return _searchNoResultsMessageVisible; }
            set
            {
                _searchNoResultsMessageVisible = value;
                OnPropertyChanged("SearchNoResultsMessageVisible");
            }
        }

        /// <summary>
        /// This is write-only from outside and is read only by ApplyContext.
        /// </summary>
        public bool ShouldDisableCurrentUser { private get; set; }

        public bool ConflictCheckingAllowed { get; set; }
        #endregion

        #region Init

        public PermissionSelectorPageViewModel(bool conflictCheckingAllowed, ICoreDataObject coreDataObject, IMainThreadDispatcher mainThreadDispatcher, List<PermissionSelectorItemViewModel> permissionSelectorItemViewModels,
            ISession session, IParticipantSelectorConfig participantSelectorConfig, IDelayedExecutorFactory delayedExecutorFactory, ITaskExecutor taskExecutor, IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
        {
            _coreDataObject = coreDataObject;
            _mainThreadDispatcher = mainThreadDispatcher;
            _session = session;
            _taskExecutor = taskExecutor;
            _permissionConflictChecker = permissionConflictChecker;
            _participantSelectorConfig = participantSelectorConfig;
            // DoSearch is the delayed action behind the SearchTerm setter.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);
            ConflictCheckingAllowed = conflictCheckingAllowed;

            FullList.AddRange(permissionSelectorItemViewModels);

            // The handler keeps a reference to this page and uses its Items as the scrolled list.
            ScrollHandler = new PermissionOwnerListScrollHandler(timerFactory, this);
        }

        private Task DoSearch(CancellationToken cancellationToken)
        {
            // The no-results message is hidden first, and FilterItems shows it again only if the
            // new result is empty.
            SearchNoResultsMessageVisible = false;
            FilterItems();
            // The filtering itself is synchronous; the completed task only fits the executor's
            // delegate shape.
            return Task.FromResult(0);
        }

        public void CheckConflictsForSubsetOfListItems(int startIndex, int endIndex)
        {
            // No conflict check is started for an unloaded page.
            if (IsUnloaded)
            {
                return;
            }

            // Both ends are inclusive: startIndex 3 and endIndex 7 skip three items and take five,
            // which are rows 3 to 7.
            var currentViewSubset = Items.Skip(startIndex).Take(endIndex - startIndex + 1);

            if (ConflictCheckingAllowed)
            {
                // Nothing is requested unless conflict checking is allowed. The checker receives
                // the data object, the visible items and the form's progress tracker.
                _permissionConflictChecker.GetAndSetConflictStates(_coreDataObject, currentViewSubset, OwnerForm.ProgressTracker);
            }
        }
        #endregion 

        #region Current Data Ops

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            MassDataContextItem massDataContextItem;
            // Only a mass data primary item is stored; otherwise any stored item is left as it
            // was.
            if (context.TryGetPrimary(out massDataContextItem))
            {
                _primaryContextItem = massDataContextItem;
            }

            // The stored item must be set before this call so FilterItems can apply its selection.
            FilterItems();

            // Disabling the current user is switched on per tab through ShouldDisableCurrentUser.
            if (ShouldDisableCurrentUser)
            {
                DisableCurrentUser();
            }

            DisableDisabledGuids();
        }

        private void ApplySelection(MassDataContextItem primaryContextItem)
        {
            if (primaryContextItem == null)
            {
                return;
            }
            // Each object of the context's mass data selects its matching items. Objects with no
            // item in FullList are ignored.
            foreach (var coreDataObject in primaryContextItem.MassData.Objects)
            {
                Select(coreDataObject.GGUID);
            }
        }

        private void DisableDisabledGuids()
        {
            foreach (var gguid in DisabledGuids)
            {
                var viewModelFor = FindViewModelFor(gguid);
                if (viewModelFor != null)
                {
                    viewModelFor.IsEnabled = false;
                }
            }
        }

        private void DisableCurrentUser()
        {
            var currentUserItemViewModel = CurrentUserItemViewModel();
            // An unselected current user stays enabled. Only a selected one is locked, so it
            // cannot be toggled off through SwitchSelectionCommand.
            if (currentUserItemViewModel != null && currentUserItemViewModel.IsSelected)
            {
                currentUserItemViewModel.IsEnabled = false;
            }
        }

        private PermissionSelectorItemViewModel CurrentUserItemViewModel()
        {
            return FindViewModelFor(_session.CurrentUser.GGUID);
        }

        private PermissionSelectorItemViewModel FindViewModelFor(GUID gguid)
        {
            // This returns the first match, or null when no item has the GUID.
            return FullList.FirstOrDefault(permissionSelectorItemViewModel => permissionSelectorItemViewModel.Object.GGUID == gguid);
        }

        private void Select(GUID gguid)
        {
            foreach (var permissionOwner in FullList)
            {
                // Every item with that GUID is selected, not just the first one.
                if (permissionOwner.Object.GGUID.Equals(gguid))
                {
                    permissionOwner.IsSelected = true;
                }
            }
        }

        #endregion

        #region Command Functionality

        public virtual void ClearSearch()
        {
            // The value goes through the setter, so clearing also schedules a new search that
            // shows the unfiltered list.
            SearchTerm = string.Empty;
        }

        #endregion

        #region Event Handling

        private void DataObjectSelected(PermissionSelectorItemViewModel item)
        {
            // Going through the item's command keeps a disabled item from being toggled here.
            if (item.SwitchSelectionCommand != null)
            {
                if (item.SwitchSelectionCommand.CanExecute(null))
                {
                    item.SwitchSelectionCommand.Execute(null);
                }
            }
        }

        #endregion

        #region Filtering of Items

        private void FilterItems()
        {
            // Matching runs on the calling thread; only the list update is sent to the main
            // thread.
            var searchTermMatcher = new SearchTermMatcher(SearchTerm);
            var permissionOwners = FullList.Where(vm => MatchSearchTerm(vm, searchTermMatcher)).ToList();

            _mainThreadDispatcher.Invoke(() =>
            {
                ActualizeItemsList(permissionOwners);
                ApplySelection(_primaryContextItem);
                DisableDisabledGuids();
                // Clearing this means later searches keep the user's own selection changes instead
                // of applying the context's selection again.
                _primaryContextItem = null;

                // The message is shown only for an empty result from a non-empty term. For
                // example, a term "zq" that matches nothing shows the formatted no-results text,
                // while an empty term never does.
                SearchNoResultsMessageVisible = !Items.Any() && !string.IsNullOrEmpty(SearchTerm);
                if (SearchNoResultsMessageVisible)
                {
                    SearchNoResultsMessage = GetNoResultMessage(SearchTerm);
                }
            });
        }

        private bool MatchSearchTerm(PermissionSelectorItemViewModel permissionsItemViewModel, SearchTermMatcher searchTermMatcher)
        {
            // Whitespace or a term under two letters matches everything, so typing "a" leaves the
            // whole list in place.
            if (string.IsNullOrWhiteSpace(SearchTerm) || SearchTerm.Length < MINIMUM_LETTERS_BEFORE_SEARCH)
            {
                return true;
            }

            // An item matches when the matcher accepts its Caption or its Description.
            return searchTermMatcher.DoesMatchSearchTerm(permissionsItemViewModel.Caption) ||
                   searchTermMatcher.DoesMatchSearchTerm(permissionsItemViewModel.Description);
        }

        private void ActualizeItemsList(List<PermissionSelectorItemViewModel> permissionOwners)
        {
            var observableCollection = new ObservableCollection<PermissionSelectorItemViewModel>();
            // Items that pass the search are filtered again, which drops all-public entries unless
            // the config shows them.
            observableCollection.AddRange(permissionOwners.Where(ShouldShow));

            // Assigning a fresh collection raises one Items change instead of one change per
            // element.
            Items = observableCollection;
        }

        private bool ShouldShow(PermissionSelectorItemViewModel item)
        {
            // An item is kept when ShowAllPublic is set or when its GUID is not the all-public
            // permission.
            return _participantSelectorConfig.ShowAllPublic || !Permission.IsAllPublic(item.Object.GGUID);
        }

        private string GetNoResultMessage(string searchTerm)
        {
            // The search term fills the placeholder of the localized no-results format string.
            return string.Format(Strings.SearchNoResults, searchTerm);
        }
        #endregion
    }
}

/*
 * ApplyContext loads the accessible users, builds one item for each, and marks as selected those
 * that match a team owner. On the main thread it then stores the full list and the selection, and
 * filters the list. Each change to SearchTerm schedules DoSearch through the delayed executor, and
 * DoSearch re-runs the same filter on the main thread. ToggleItem adds items to SelectedTeamItems
 * or removes them, and SelectedTeam exposes their permission objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    /// <summary>
    /// Lets the user choose the colleagues whose calendars are shown: lists the users that may see
    /// the object type, with the team members already shown checked in their team colour, and
    /// filters the list by a search term typed into the search box.
    /// </summary>
    public class TeamSelectorViewModel : WidgetViewModel
    {
        /// <summary>
        /// FilterItems does not apply a term with fewer letters than this, or one that is only
        /// white space; the full list is shown instead.
        /// </summary>
        private const int MINIMUM_LETTERS_BEFORE_SEARCH = 2;
        private const int DELAY_SEARCH_MSECS = 500;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly TeamSelectorItemFactory _teamSelectorItemFactory;
        private readonly IReadOnlyList<TeamPermissionOwner> _teamPermissionOwners;
        private readonly ObjectTypeName _objectTypeName;
        private readonly IDelayedExecutor _delayedExecutor;
        /// <summary>
        /// Holds every accessible user's item and is refilled by each ApplyContext. Items is always
        /// a filtered copy built from this list, so filtering never drops entries for good.
        /// </summary>
        private readonly List<TeamSelectorItemViewModel> _fullList = new List<TeamSelectorItemViewModel>();

        private ObservableCollection<TeamSelectorItemViewModel> _items = new ObservableCollection<TeamSelectorItemViewModel>();
        private ObservableCollection<TeamSelectorItemViewModel> _selectedTeamItems = new ObservableCollection<TeamSelectorItemViewModel>();
        private string _searchTerm;
        private string _searchNoResultsMessage;
        private bool _searchNoResultsMessageVisible;

        public ObservableCollection<TeamSelectorItemViewModel> Items
        {
            get => _items;
            private set
            {
                // FilterItems replaces the collection as a whole rather than editing it, so this
                // notification is what makes the view rebind.
                _items = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<TeamSelectorItemViewModel> SelectedTeamItems
        {
            get => _selectedTeamItems;
            private set
            {
                _selectedTeamItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new list on each read, so the caller gets the selection as it stands at that
        /// moment.
        /// </summary>
        public IEnumerable<IPermissionObject> SelectedTeam => SelectedTeamItems.Select(item => item.Object).ToList();

        public ICommand ItemToggledCommand => new SimpleCommand<TeamSelectorItemViewModel>(ToggleItem);

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // An equal value returns early, so setting the same term again schedules no extra
                // search.
                if (_searchTerm == value) return;
                _searchTerm = value;
                _delayedExecutor.ExecuteDelayed();
                OnPropertyChanged();
            }
        }

        public string SearchPlaceHolderText => Strings.TableSearchButtonCaption;

        /// <summary>
        /// Clearing goes through the SearchTerm setter, so it also schedules the delayed search
        /// that brings back the full list.
        /// </summary>
        public ICommand ClearSearchCommand => new SimpleCommand(() => SearchTerm = string.Empty);

        public string SearchNoResultsMessage
        {
            get => _searchNoResultsMessage;
            private set
            {
                _searchNoResultsMessage = value;
                OnPropertyChanged();
            }
        }

        public bool SearchNoResultsMessageVisible
        {
            get => _searchNoResultsMessageVisible;
            private set
            {
                _searchNoResultsMessageVisible = value;
                OnPropertyChanged();
            }
        }

        public TeamSelectorViewModel(IMainThreadDispatcher mainThreadDispatcher, IPermissionOwnerRepository permissionOwnerRepository, ISession session,
            IDelayedExecutorFactory delayedExecutorFactory, TeamSelectorItemFactory teamSelectorItemFactory,
            IEnumerable<TeamPermissionOwner> teamPermissionOwners, ObjectTypeName objectTypeName)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionOwnerRepository = permissionOwnerRepository;
            _teamSelectorItemFactory = teamSelectorItemFactory;
            _teamPermissionOwners = teamPermissionOwners.ToList();
            _objectTypeName = objectTypeName;
            // DoSearch is bound once here; each later ExecuteDelayed call from the SearchTerm
            // setter runs it with this delay.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            var users = await _permissionOwnerRepository.GetAccessibleUsers(_objectTypeName);
            var items = users.Select(user => _teamSelectorItemFactory.Build(user)).ToList();
            var selectedItems = new List<TeamSelectorItemViewModel>();
            foreach (var item in items)
            {
                // Items are matched to owners by GGUID, and owners with no permission object or a
                // null GGUID are skipped. The first owner that matches gives the item its team
                // colour and puts it into the initial selection.
                var teamOwner = _teamPermissionOwners.FirstOrDefault(owner => owner.PermissionObject?.GGUID != null && owner.PermissionObject.GGUID.Equals(item.Object.GGUID));
                if (teamOwner != null)
                {
                    item.TeamColorEntry = teamOwner.TeamColorEntry;
                    selectedItems.Add(item);
                }
            }

            // The collections bound to the view are replaced on the main thread. FilterItems runs
            // last so that any search term already typed applies to the new list.
            _mainThreadDispatcher.Invoke(() =>
            {
                _fullList.Clear();
                _fullList.AddRange(items);
                SelectedTeamItems = new ObservableCollection<TeamSelectorItemViewModel>(selectedItems);
                FilterItems();
            });
        }

        private void ToggleItem(TeamSelectorItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Remove returns false when the item was not selected, so this single call unchecks a
            // selected item and checks an unselected one.
            if (!SelectedTeamItems.Remove(item))
            {
                SelectedTeamItems.Add(item);
            }
        }

        private Task DoSearch(CancellationToken cancellationToken)
        {
            // Filtering replaces collections the view binds to, so it runs through the dispatcher;
            // the task returned is already complete.
            _mainThreadDispatcher.Invoke(FilterItems);
            return Task.FromResult(0);
        }

        private void FilterItems()
        {
            var searchTermMatcher = new SearchTermMatcher(SearchTerm);
            // For example, "a" has one letter, below the minimum, so every item stays. "an" keeps
            // only the items whose caption or description the matcher accepts.
            var searching = !string.IsNullOrWhiteSpace(SearchTerm) && SearchTerm.Length >= MINIMUM_LETTERS_BEFORE_SEARCH;
            Items = new ObservableCollection<TeamSelectorItemViewModel>(_fullList.Where(item =>
                !searching || searchTermMatcher.DoesMatchSearchTerm(item.Caption) || searchTermMatcher.DoesMatchSearchTerm(item.Description)));

            // The message shows only when nothing is listed and a term is present. The text is
            // only set while visible, so at other times it keeps its last value.
            SearchNoResultsMessageVisible = !Items.Any() && !string.IsNullOrEmpty(SearchTerm);
            if (SearchNoResultsMessageVisible)
            {
                SearchNoResultsMessage = SearchUtils.CreateNoSearchResultMessage(SearchTerm);
            }
        }
    }
}

/*
 * Loads permission owners (users, groups and resources) when a context is applied, turns them into
 * item view models, and shows a filtered subset as the search text changes. ApplyContext fetches
 * owners through GetPermissionOwners and appends the built items to AllPermissionOwnerItems.
 * Setting SearchTerm triggers a delayed executor, created with a 500 ms delay, which runs DoSearch
 * and then FilterItems. Filtering rebuilds the matcher, keeps items passing IsItemIncluded, lets
 * subclasses reshape them via ProcessItems, and swaps Items on the main thread, with a no-results
 * message when nothing is left.
 */
using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector
{
    public abstract class SearchablePermissionOwnerListViewModelBase<TItemViewModel> : WidgetViewModel<IWidgetDefinition>
        where TItemViewModel : PermissionSelectorItemViewModel
    {
        /// <summary>
        /// Terms shorter than this show every included item unfiltered; for example "a" (length 1)
        /// matches everything, while "ab" starts filtering.
        /// </summary>
        internal const int MINIMUM_LETTERS_BEFORE_SEARCH = 2;
        private const int DELAY_SEARCH_MSECS = 500;

        private readonly IDelayedExecutor _delayedExecutor;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IPermissionSelectorItemFactory<TItemViewModel> _permissionSelectorItemFactory;

        /// <summary>
        /// Full unfiltered list that FilterItems reads from; this class only appends to it in
        /// ApplyContext and reorders it in SortItems.
        /// </summary>
        protected readonly List<TItemViewModel> AllPermissionOwnerItems = new List<TItemViewModel>();
        private ObservableCollection<TItemViewModel> _items = new ObservableCollection<TItemViewModel>();
        /// <summary>
        /// Replaced at the start of each filter pass, before any item is tested, because
        /// MatchSearchTerm reads this field rather than the current term.
        /// </summary>
        private SearchTermMatcher _searchTermMatcher = new SearchTermMatcher(string.Empty);
        private string _searchTerm = string.Empty;
        private string _searchNoResultsMessage;
        private bool _searchNoResultsMessageVisible;

        protected abstract IEnumerable<UserType> PermissionOwnerTypes { get; }

        protected abstract bool PrefixDisplayNamesWithDomain { get; }

        public ObservableCollection<TItemViewModel> Items
        {
            get { return _items; }
            // The whole collection is swapped rather than edited, so bindings pick up the new
            // instance through the change notification.
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                // Only a real change schedules a search, so assigning the same text again doesn't
                // start another filter pass.
                if (_searchTerm != value)
                {
                    _searchTerm = value;
                    _delayedExecutor.ExecuteDelayed();
                    OnPropertyChanged(nameof(SearchTerm));
                }
            }
        }

        /// <summary>
        /// Text given to the matcher, which subclasses may reshape; the minimum-length check in
        /// MatchSearchTerm still uses the raw SearchTerm.
        /// </summary>
        protected virtual string PreparedSearchTerm
        {
            get { return SearchTerm; }
        }

        public string SearchNoResultsMessage
        {
            get { return _searchNoResultsMessage; }
            set
            {
                _searchNoResultsMessage = value;
                OnPropertyChanged(nameof(SearchNoResultsMessage));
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

        public ICommand ClearSearchCommand
        {
            // Each read of the property builds a new command instance.
            get { return new SimpleCommand(ClearSearch); }
        }

        protected SearchablePermissionOwnerListViewModelBase(IMainThreadDispatcher mainThreadDispatcher,
            IPermissionOwnerRepository permissionOwnerRepository, IDelayedExecutorFactory delayedExecutorFactory, IPermissionSelectorItemFactory<TItemViewModel> permissionSelectorItemFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionOwnerRepository = permissionOwnerRepository;
            // DoSearch is the callback the executor runs once the delay has passed.
            _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(DoSearch, DELAY_SEARCH_MSECS);
            _permissionSelectorItemFactory = permissionSelectorItemFactory;
        }

        public async override Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Starts empty so the projection below always has a sequence; items are built after
            // the progress scope ends, and nothing here sorts or filters them.
            var permissionOwners = Enumerable.Empty<IPermissionObject>();
            await ExecuteWithProgressAsync(async () =>
            {
                permissionOwners = await GetPermissionOwners();
            });
            var newPermissionOwnerItems = permissionOwners.Select(permissionOwner => _permissionSelectorItemFactory.Build(permissionOwner, PrefixDisplayNamesWithDomain)).ToList();
            AllPermissionOwnerItems.AddRange(newPermissionOwnerItems);
        }

        /// <summary>
        /// Calls are awaited one after another in the order users, groups, resources; Union drops
        /// any owner that compares equal to one already collected.
        /// </summary>
        protected virtual async Task<IEnumerable<IPermissionObject>> GetPermissionOwners()
        {
            var permissionOwners = Enumerable.Empty<IPermissionObject>();
            if (PermissionOwnerTypes.Contains(UserType.User))
            {
                permissionOwners = permissionOwners.Union(await _permissionOwnerRepository.GetAccessibleUsers(ObjectTypeNameToShowPermissionOwnersFor));
            }
            if (PermissionOwnerTypes.Contains(UserType.Group))
            {
                permissionOwners = permissionOwners.Union(await _permissionOwnerRepository.GetAccessibleGroups(ObjectTypeNameToShowPermissionOwnersFor));
            }
            if (PermissionOwnerTypes.Contains(UserType.Resource))
            {
                permissionOwners = permissionOwners.Union(await _permissionOwnerRepository.GetAccessibleResources(ObjectTypeNameToShowPermissionOwnersFor));
            }
            return permissionOwners;
        }

        protected void SortItems()
        {
            // Sorts in place; List.Sort isn't stable, so captions equal apart from case may end up
            // in either order.
            AllPermissionOwnerItems.Sort(ComparePermissionOwnerItems);
        }

        protected virtual int ComparePermissionOwnerItems(TItemViewModel left, TItemViewModel right)
        {
            return string.Compare(left.Caption, right.Caption, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Hides the message first so FilterItems decides visibility afresh; the work is
        /// synchronous, so a completed task is returned and the token is not checked.
        /// </summary>
        private Task DoSearch(CancellationToken cancellationToken)
        {
            SearchNoResultsMessageVisible = false;

            FilterItems();

            return Task.FromResult(0);
        }

        public void ClearSearch()
        {
            SearchTerm = string.Empty;
        }

        protected ObjectTypeName ObjectTypeNameToShowPermissionOwnersFor { get; set; }

        protected virtual void FilterItems()
        {
            _searchTermMatcher = new SearchTermMatcher(PreparedSearchTerm);
            // Where is deferred, so IsItemIncluded runs when the collection below is built inside
            // the dispatcher call, unless ProcessItems enumerates it earlier.
            var itemsFilteredByScope = AllPermissionOwnerItems.Where(IsItemIncluded);
            var items = ProcessItems(itemsFilteredByScope);

            _mainThreadDispatcher.Invoke(() =>
            {
                Items = new ObservableCollection<TItemViewModel>(items);
                // The message text is only set when nothing matched; otherwise the old text stays
                // but is hidden.
                var showNoResults = !Items.Any();
                if (showNoResults)
                {
                    var searchNoResultsMessage = GetNoResultMessage();
                    SearchNoResultsMessage = searchNoResultsMessage;
                }
                SearchNoResultsMessageVisible = showNoResults;
            });
        }

        protected virtual bool IsItemIncluded(TItemViewModel itemViewModel)
        {
            // Drops items whose object has Oid 0 or is disabled; an item with a null Object passes
            // both checks (null differs from 0, and Enabled defaults to true) and only faces the
            // search match.
            return itemViewModel.Object?.Oid != 0 && (itemViewModel.Object?.Enabled ?? true) && MatchSearchTerm(itemViewModel);
        }

        private bool MatchSearchTerm(TItemViewModel permissionsItemViewModel)
        {
            // A blank, whitespace-only or one-character term lets every item through, so an empty
            // search shows the full included list.
            if (string.IsNullOrWhiteSpace(SearchTerm) || SearchTerm.Length < MINIMUM_LETTERS_BEFORE_SEARCH)
            {
                return true;
            }
            // An item matches if either its caption or its description matches the term.
            return MatchSearchTerm(permissionsItemViewModel.Caption) || MatchSearchTerm(permissionsItemViewModel.Description);
        }

        private bool MatchSearchTerm(string text)
        {
            return _searchTermMatcher.DoesMatchSearchTerm(text);
        }

        /// <summary>
        /// Hook for subclasses to reorder, group or trim the filtered items; the default passes the
        /// lazy sequence through unchanged.
        /// </summary>
        protected virtual IEnumerable<TItemViewModel> ProcessItems(IEnumerable<TItemViewModel> itemViewModels)
        {
            return itemViewModels;
        }

        private string GetNoResultMessage()
        {
            // Built from the raw SearchTerm, not PreparedSearchTerm, so the message shows what the
            // user typed.
            return SearchUtils.CreateNoSearchResultMessage(SearchTerm);
        }
    }
}

/*
 * Simulates a watch UI by loading a set of pages once, keyed by page id, and navigating between
 * them with a back stack. `UpdateAsync` asks for the content changed since the stored timestamp
 * and merges deletions and changes into the page dictionary. It then keeps the current page if its
 * id still exists, or otherwise resets to the start page. Each assignment of `CurrentPage` raises
 * change notifications and runs focus evaluation. That evaluation picks the first anchored item
 * whose anchor matches the first focus condition that holds today.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using VelreRa.Util;
    using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
    using DorvaLin.Core.Framework.Common.Executable;
    using DorvaLin.Core.Framework.Context;
    using DorvaLin.Core.Framework.Widget;
    using DorvaLin.Core.Watch.Content;
    using DorvaLin.Core.Watch.Content.Focus;
    using DorvaLin.Core.Watch.Content.PageItem;
    using DorvaLin.Core.Watch.Rendering;

    public class WatchSimulatorViewModel : WidgetViewModel<IWatchSimulatorDefinition>
    {
        private readonly IWatchContentFactory _contentFactory;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        /// <summary>
        /// Stays at MinValue until the first load, then holds the last content timestamp, which is
        /// passed back for partial updates.
        /// </summary>
        private DateTime _timestamp = DateTime.MinValue;
        /// <summary>
        /// Stays null until content with pages has loaded. While it is null, navigation and updates
        /// are no-ops.
        /// </summary>
        private Dictionary<string, WatchPage> _pages;
        /// <summary>
        /// Holds the ids of pages left by forward navigation, with the most recent on top.
        /// </summary>
        private readonly Stack<string> _navigationHistory = new Stack<string>();
        private WatchPage _currentPage;
        private WatchSimulatorPageItemViewModel _focusedPageItem;

        public bool CanNavigateBack => _navigationHistory.Count > 0;
        public ICommand BackCommand { get; }

        /// <summary>
        /// Notified only in `LoadInitialAsync`.
        /// </summary>
        public bool CanUpdate => _pages != null;
        public ICommand UpdateCommand { get; }

        public IEnumerable<WatchSimulatorPageItemViewModel> CurrentPageItems => CreatePageItemViewModels();

        public WatchPage CurrentPage {
            get => _currentPage;
            set {
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
                OnPropertyChanged(nameof(CurrentPageItems));
                // If no condition matches, `FocusedPageItem` keeps its earlier value, even from a
                // previous page.
                EvaluateFocusConditions();
            }
        }

        public WatchSimulatorPageItemViewModel FocusedPageItem {
            get => _focusedPageItem;
            set {
                _focusedPageItem = value;
                OnPropertyChanged(nameof(FocusedPageItem));
            }
        }

        public WatchSimulatorViewModel(IWatchContentFactory contentFactory, IDateTimeInfoProvider dateTimeInfoProvider) {
            _contentFactory = contentFactory;
            _dateTimeInfoProvider = dateTimeInfoProvider;

            BackCommand = new SimpleCommand(NavigateBack);
            UpdateCommand = new AsyncCommand(UpdateAsync);
        }

        public async Task UpdateAsync() {
            if(_pages == null || _currentPage == null)
                return;

            await ExecuteWithProgressAsync(async () => {
                // Sends every known page id, an empty second list and the last timestamp.
                var content = await _contentFactory.CreatePartialAsync(_pages.Keys, Enumerable.Empty<string>(), _timestamp);
                if(content == null)
                    return;

                _timestamp = content.Timestamp;
                // Deletions are applied before changed pages. A page that is both deleted and
                // changed therefore ends up present.
                foreach(var pageIdToDelete in content.PageIdsToDelete)
                    _pages.Remove(pageIdToDelete);
                foreach(var changedPage in content.Pages)
                    _pages[changedPage.Id] = changedPage;

                // The current page is swapped for the fresh instance with the same id, which
                // re-runs focus evaluation. If the id is gone, history is cleared. If the start
                // page is also missing, `CurrentPage` stays on the stale page.
                if(_pages.TryGetValue(CurrentPage.Id, out var currentPage))
                    CurrentPage = currentPage;
                else
                    ResetToPage(content.StartPageId);
            });
        }

        public override async Task LoadInitialAsync(IContext context) {
            await ExecuteWithProgressAsync(async () => {
                var content = await _contentFactory.CreateAsync();
                if(content == null)
                    return;

                _timestamp = content.Timestamp;
                // A null page list leaves `_pages` null. Duplicate page ids make `ToDictionary`
                // throw.
                _pages = content.Pages?.ToDictionary(page => page.Id);
                OnPropertyChanged(nameof(CanUpdate));
                // On the first load `CurrentPage` is null, so nothing is pushed onto the history.
                NavigateToPage(content.StartPageId);
            });
        }

        private IEnumerable<WatchSimulatorPageItemViewModel> CreatePageItemViewModels() {
            var currentPage = CurrentPage;
            if(currentPage == null)
                return null;

            // `Select` is deferred, so each enumeration creates new item view models bound to this
            // simulator.
            return currentPage.PageItems.Select(item => new WatchSimulatorPageItemViewModel(this, item));
        }

        public void NavigateToPage(string target) {
            if(_pages == null)
                return;
            // An unknown target is ignored and leaves the history unchanged.
            if(!_pages.TryGetValue(target, out var page))
                return;
            if(CurrentPage != null)
                _navigationHistory.Push(CurrentPage.Id);
            CurrentPage = page;
            OnPropertyChanged(nameof(CanNavigateBack));
        }

        public void NavigateBack() {
            if(_pages == null || _navigationHistory.Count <= 0)
                return;
            // Peeking before popping keeps the history intact when the target page was removed by
            // an update. In that case Back does nothing until the page returns.
            string target = _navigationHistory.Peek();
            if(!_pages.TryGetValue(target, out var page))
                return;
            _navigationHistory.Pop();
            CurrentPage = page;
            OnPropertyChanged(nameof(CanNavigateBack));
        }

        private void ResetToPage(string target) {
            if(_pages == null)
                return;
            if(!_pages.TryGetValue(target, out var page))
                return;
            // Unlike `NavigateToPage`, this drops all history, so Back is disabled afterwards.
            _navigationHistory.Clear();
            CurrentPage = page;
            OnPropertyChanged(nameof(CanNavigateBack));
        }

        private void EvaluateFocusConditions() {
            // The first condition that holds wins, and the remaining conditions are not checked.
            var condition = _currentPage?.FocusConditions.FirstOrDefault(IsFocusConditionMet);
            if(condition == null)
                return;

            // Only items that carry an anchor are candidates, and the first one whose anchor
            // equals the condition's anchor gets focus.
            var focusedItem = CurrentPageItems?.Where(item => item.Item is IWatchPageItemWithAnchor)
                .FirstOrDefault(item => (item.Item as IWatchPageItemWithAnchor)?.Anchor == condition.Anchor);
            if(focusedItem == null)
                return;

            FocusedPageItem = focusedItem;
        }

        private bool IsFocusConditionMet(WatchPageFocusCondition condition) {
            // Only the "today" kind can be met: its date part must equal the provider's `Today`.
            // Every other condition type counts as unmet.
            if(condition is TodayWatchPageFocusCondition todayCondition)
                return todayCondition.DateTime.Date.Equals(_dateTimeInfoProvider.Today);
            return false;
        }
    }
}

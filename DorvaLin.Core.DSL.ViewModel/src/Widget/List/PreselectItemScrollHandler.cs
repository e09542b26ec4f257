/*
 * Keeps a chosen item highlighted in a scrollable list and scrolls to it. The caller sets or
 * clears the selected item view model and reports the end of the initial load. On attach, and
 * whenever the items change, the handler looks up the item's index in the current list obtained
 * from the delegate. After the initial load has been reported, later item changes still highlight
 * the item but only scroll to it if the list's hash code still matches the one recorded then.
 */
using System;
using System.Collections;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class PreselectItemScrollHandler : IScrollHandler
    {
        private Func<IList> _listItemsFunc;
        private object _selectedItemViewModel;
        /// <summary>
        /// Null until OnInitialLoadingDone is called; while null, every item change scrolls to the
        /// selected item.
        /// </summary>
        private int? _initialItemsHashCode;

        public PreselectItemScrollHandler(Func<IList> listItemsFunc)
        {
            _listItemsFunc = listItemsFunc;
        }

        public void OnAttached(IScrollableListView scrollableListView)
        {
            if (_selectedItemViewModel is null ||
                !TryGetSelectedItemIndex(out var itemIndex))
            {
                return;
            }

            scrollableListView.SetHighlightedItem(itemIndex);
            scrollableListView.ScrollToItem(itemIndex, true);
        }

        public void OnItemsChanged(IScrollableListView scrollableListView)
        {
            if (_selectedItemViewModel is null ||
                !TryGetSelectedItemIndex(out var itemIndex))
            {
                // The highlight is cleared when no item is selected or the item is no longer in
                // the list.
                scrollableListView.ClearHighlightedItem();
                return;
            }

            scrollableListView.SetHighlightedItem(itemIndex);
            // Scrolls before the initial load is reported, or while the list hash code still
            // equals the recorded one.
            if (!_initialItemsHashCode.HasValue ||
                GenerateCurrentItemsHashCode() == _initialItemsHashCode.Value)
            {
                scrollableListView.ScrollToItem(itemIndex, true);
            }
        }

        public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
        {
            
        }

        public void SetSelectedItem(object itemViewModel)
        {
            _selectedItemViewModel = itemViewModel;
        }

        public void ClearSelectedItem()
        {
            _selectedItemViewModel = null;
        }

        public void OnInitialLoadingDone()
        {
            _initialItemsHashCode = GenerateCurrentItemsHashCode();
        }

        private bool TryGetSelectedItemIndex(out int itemIndex)
        {
            itemIndex = -1;
            // A missing delegate, a null list, or an item not in the list all give -1, so the
            // method returns false.
            itemIndex = _listItemsFunc?.Invoke()?.IndexOf(_selectedItemViewModel) ?? -1;
            return itemIndex >= 0;
        }

        /// <summary>
        /// A missing delegate or a null list hashes to 0.
        /// </summary>
        private int GenerateCurrentItemsHashCode() => _listItemsFunc?.Invoke()?.GetHashCode() ?? 0;

        public void Dispose()
        {
            _selectedItemViewModel = null;
            _listItemsFunc = null;
        }
    }
}

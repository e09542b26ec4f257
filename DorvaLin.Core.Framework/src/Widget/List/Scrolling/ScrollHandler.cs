using System;
using System.Collections;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
    /// <summary>
    /// Tracks which list items are visible and reports range changes to subclasses.
    /// </summary>
    public abstract class ScrollHandler : IScrollHandler
    {
        private readonly Func<IList> _listItemsFunc;
        private bool _itemsChanged;

        protected IList ListItems => _listItemsFunc?.Invoke();
        protected ScrollRange CurrentScrollRange { get; private set; } = ScrollRange.Invalid;

        protected ScrollHandler(Func<IList> listItemsFunc)
        {
            _listItemsFunc = listItemsFunc;
        }

        public void UpdateScrollRange(ScrollRange newScrollRange)
        {
            // An unchanged range is still reapplied after ItemsChanged, since the item count the
            // range is checked against may differ.
            if (Equals(newScrollRange, CurrentScrollRange) && !_itemsChanged)
                return;
            _itemsChanged = false;

            var listItems = ListItems;
            if (listItems == null || !newScrollRange.IsValid)
                CurrentScrollRange = ScrollRange.Invalid;
            else
            {
                // Checked against the current item count before the range is stored.
                newScrollRange.ValidateRange(listItems.Count);
                CurrentScrollRange = newScrollRange;
            }
            ScrollRangeChanged(CurrentScrollRange);
        }

        public void ItemsChanged()
        {
            _itemsChanged = true;
        }

        public void OnAttached(IScrollableListView scrollableListView)
        {
        }

        public void OnItemsChanged(IScrollableListView scrollableListView)
        {
            ItemsChanged();
        }

        public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
        {
            UpdateScrollRange(newScrollRange);
        }

        public virtual void Dispose()
        {
        }

        protected void InvokeForVisibleItems<TItemType>(Action<TItemType> listItemAction) where TItemType : class
        {
            foreach (var listItem in GetVisibleItems<TItemType>())
            {
                listItemAction(listItem);
            }
        }

        protected IEnumerable<TItemType> GetVisibleItems<TItemType>()
        {
            var items = _listItemsFunc();
            if (items == null || !CurrentScrollRange.IsValid)
                yield break;

            // Clamped to the list bounds, e.g. range 3..12 over 8 items yields indices 3..7.
            var startIndex = Math.Max(0, CurrentScrollRange.FirstVisibleIndex);
            var endIndex = Math.Min(CurrentScrollRange.LastVisibleIndex, items.Count - 1);

            for (var index = startIndex; index <= endIndex; index++)
            {
                var item = items[index];
                // Items of other types are skipped silently.
                if (item is TItemType widgetViewModel)
                {
                    yield return widgetViewModel;
                }
            }
        }

        protected abstract void ScrollRangeChanged(ScrollRange newScrollRange);
    }
}

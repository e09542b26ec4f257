/*
 * Scrollable filler list view that highlights one item by index, reports the first and last shown
 * indices through the Try pattern, and scrolls to an item, optionally centring it.
 */
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.Framework.Common.View
{
    public interface IScrollableListView : IScrollableView, IFillerView
    {
        IScrollHandler ScrollHandler { get; set; }

        void SetHighlightedItem(int itemIndex);
        void ClearHighlightedItem();

        bool TryGetDisplayedItems(out int firstDisplayedItemIndex, out int lastDisplayedItemIndex);

        void ScrollToItem(int itemIndex, bool centerItem);
    }
}

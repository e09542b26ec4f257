/*
 * Raises PageBoundaryReached once the last visible row comes within two rows of the end of the
 * list. It does not raise the event again until the list has grown past the item count recorded at
 * that moment.
 */
using System;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public class ProductCatalogPagingScrollHandler : ScrollHandler
    {
        #region Private constants

        private const int IndexFromEndToTriggerLoading = 2;

        #endregion

        #region Members

        /// <summary>
        /// This is the item count when the event last fired; 0 means the trigger is armed for the
        /// current list.
        /// </summary>
        private int _itemCountWhenLoadingTriggered;

        #endregion

        #region Events

        public event EventHandler PageBoundaryReached;

        #endregion

        #region Constructors

        public ProductCatalogPagingScrollHandler(Func<System.Collections.IList> listItemsFunc)
            : base(listItemsFunc)
        {
        }

        #endregion

        #region ScrollHandler Overrides

        protected override void ScrollRangeChanged(ScrollRange newScrollRange)
        {
            var items = ListItems;

            if (items == null || !newScrollRange.IsValid)
            {
                _itemCountWhenLoadingTriggered = 0;
                return;
            }

            var itemCount = items.Count;

            // An empty list, or one shorter than the recorded count, arms the trigger again.
            if (itemCount == 0 || (_itemCountWhenLoadingTriggered > itemCount))
            {
                _itemCountWhenLoadingTriggered = 0;
            }

            // Example: with 20 items the event fires once the last visible index reaches 18. It
            // records 20 and stays quiet until the count rises above 20.
            if (_itemCountWhenLoadingTriggered < itemCount &&
                (newScrollRange.LastVisibleIndex >= 0 && newScrollRange.LastVisibleIndex >= (itemCount - IndexFromEndToTriggerLoading)))
            {
                _itemCountWhenLoadingTriggered = itemCount;
                PageBoundaryReached?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}

/*
 * Reports the product view models inside the visible index range once scrolling settles. It gives
 * its base scroll handler a 500 ms delay interval and handles the delayed scroll-range callback.
 * Invalid ranges are ignored. Otherwise the current list is fetched, clamped to the range and
 * filtered to product items, and the result is raised through DisplayedItemsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
	public class ProductCatalogDisplayedItemsScrollHandler : DelayedActionScrollHandler
	{
		#region Constants

		const int DISCOUNT_CALCULATION_DELAY_IN_MSECS = 500;

		#endregion

		#region Fields

		/// <summary>
		/// This is invoked on each delayed callback, so the list is read fresh every time rather
		/// than captured once.
		/// </summary>
		readonly Func<IList> _listItemsFunc;
		
		#endregion

		#region Events

		public event ProductCatalogListItemsEventHandler DisplayedItemsChanged;
		
		#endregion

		#region Constructor

		public ProductCatalogDisplayedItemsScrollHandler(ITimerFactory timerFactory, Func<IList> listItemsFunc)
			: base(timerFactory)
		{
			_listItemsFunc = listItemsFunc;
		}
		
		#endregion
		
		#region Overrides

		protected override TimeSpan DelayInterval
		{
			get { return TimeSpan.FromMilliseconds(DISCOUNT_CALCULATION_DELAY_IN_MSECS); }
		}

		protected override void OnScrollRangeChangedDelayed(IScrollableListView scrollableListView, ScrollRange newScrollRange)
		{
			if (!newScrollRange.IsValid)
				return;
			
			var displayedItemViewModels = GetVisibleItems(newScrollRange);

			// GetVisibleItems is an iterator, so subscribers get a lazy sequence that reads the
			// list only when enumerated, and again each time.
			DisplayedItemsChanged?.Invoke(displayedItemViewModels);
		}

		#endregion

		#region Private Methods

		IEnumerable<ProductCatalogListItemViewModel> GetVisibleItems(ScrollRange scrollRange)
		{
			var items = _listItemsFunc?.Invoke();
			if (items == null)
				yield break;
			
			// Clamping keeps indexing in bounds. A range of 5..12 over 10 items yields indices
			// 5..9, and an empty list gives a last index of -1, so nothing is yielded.
			var firstIndex = Math.Max(0, scrollRange.FirstVisibleIndex);
			var lastIndex = Math.Min(scrollRange.LastVisibleIndex, items.Count - 1);

			for (int i = firstIndex; i <= lastIndex; i++)
			{
				// Items of any other type are skipped.
				if (items[i] is ProductCatalogListItemViewModel product)
					yield return product;
			}
		}
		
		#endregion
	}
}

/*
 * Raises BoundaryReached when the last visible index comes within a threshold of the end of the
 * list, so a caller can load more items. The item count is read from a delegate on each scroll
 * range change. The count at the last firing is remembered, so the event fires at most once for a
 * given list length until the list grows or is reset.
 */
using System;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
	public class PagingScrollHandler : IScrollHandler
	{
		private readonly int _itemsThreshold;
		private Func<int> _listItemCountFunc;

		private int _previousReachedBoundary;

		public event EventHandler BoundaryReached;

		public PagingScrollHandler(int itemsThreshold, Func<int> listItemCountFunc)
		{
			_itemsThreshold = itemsThreshold;
			_listItemCountFunc = listItemCountFunc;
		}

		public void OnAttached(IScrollableListView scrollableListView)
		{
			_previousReachedBoundary = 0;
		}

		public void OnItemsChanged(IScrollableListView scrollableListView)
		{
		}

		public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
		{
			// After Dispose the delegate is null, so every later range resets the state and
			// nothing fires.
			var listItemCount = _listItemCountFunc?.Invoke();
			if (listItemCount == null || !newScrollRange.IsValid)
			{
				_previousReachedBoundary = 0;
				return;
			}

			// An empty list, or a count below the remembered boundary, means the list was
			// replaced, so firing is allowed again.
			if (listItemCount == 0 || _previousReachedBoundary > listItemCount)
				_previousReachedBoundary = 0;

			// Example: with 50 items and a threshold of 10, showing index 40 fires and stores 50.
			// Later ranges do not fire until the count exceeds 50; at 70 items the list must show
			// index 60.
			if (_previousReachedBoundary < listItemCount && newScrollRange.LastVisibleIndex >= 0 &&
			    newScrollRange.LastVisibleIndex >= listItemCount - _itemsThreshold)
			{
				_previousReachedBoundary = listItemCount.Value;
				BoundaryReached?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			_listItemCountFunc = null;
		}
	}
}

/*
 * Turns raw list view events into IScrollHandler calls. The first event of either kind also sends
 * OnAttached, and item changes send OnItemsChanged. Both kinds then read the displayed index range
 * and forward it as OnScrollRangeChanged. A repeated identical range is dropped unless items
 * changed. Scroll events that arrive while the handler is processing attach or item changes are
 * ignored.
 */
using System;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
	public class ScrollHandlerNotifier : IDisposable
	{
		private IScrollableListView _listView;
		private IScrollHandler _scrollHandler;

		private bool _initialAttachNotified;
		private bool _notifyingAttachedAndItemsChanged;
		private ScrollRange? _lastNotifiedScrollRange;

		public ScrollHandlerNotifier(IScrollableListView listView, IScrollHandler scrollHandler)
		{
			_listView = listView;
			_scrollHandler = scrollHandler;
		}

		public void OnItemsChanged()
		{
			NotifyScrollHandler(true);
		}

		public void OnScrollRangeChanged()
		{
			// Handlers may make the view scroll while they react to OnAttached or OnItemsChanged;
			// such nested events are skipped because the range is read right after anyway.
			if (_notifyingAttachedAndItemsChanged)
				return;

			NotifyScrollHandler(false);
		}

		private void NotifyScrollHandler(bool itemsChanged)
		{
			_notifyingAttachedAndItemsChanged = true;

			try
			{
				if (!_initialAttachNotified)
				{
					_initialAttachNotified = true;
					_scrollHandler?.OnAttached(_listView);
				}

				if (itemsChanged)
					_scrollHandler?.OnItemsChanged(_listView);
			}
			finally
			{
				_notifyingAttachedAndItemsChanged = false;
			}

			// Nothing is sent after Dispose, or when the view cannot report its displayed items.
			if (_listView == null || !_listView.TryGetDisplayedItems(out var firstVisibleIndex, out var lastVisibleIndex))
				return;

			var scrollRange = new ScrollRange(firstVisibleIndex, lastVisibleIndex);

			// After an items change the range is sent even if its indices are unchanged, because
			// the items at those indices may be different.
			if (!itemsChanged && _lastNotifiedScrollRange != null)
			{
				// ReSharper disable once PossibleInvalidOperationException
				if (_lastNotifiedScrollRange.Value.Equals(scrollRange))
					return;
			}

			_lastNotifiedScrollRange = scrollRange;
			_scrollHandler?.OnScrollRangeChanged(_listView, scrollRange);
		}

		public void Dispose()
		{
			_listView = null;
			_scrollHandler = null;
		}
	}
}

/*
 * Debounces scroll range changes. Each valid range stops any pending timer and starts a new one,
 * so the subclass gets OnScrollRangeChangedDelayed with the last recorded list view and range only
 * once the delay passes without another change. Attach and item-change notifications are ignored.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
	public abstract class DelayedActionScrollHandler : IScrollHandler
	{
		private readonly ITimerFactory _timerFactory;

		private ITimer _timer;
		private IScrollableListView _lastListView;
		private ScrollRange? _lastScrollRange;

		protected abstract TimeSpan DelayInterval { get; }

		protected abstract void OnScrollRangeChangedDelayed(IScrollableListView scrollableListView, ScrollRange newScrollRange);

		protected DelayedActionScrollHandler(ITimerFactory timerFactory)
		{
			_timerFactory = timerFactory;
		}

		public void OnAttached(IScrollableListView scrollableListView)
		{
		}

		public void OnItemsChanged(IScrollableListView scrollableListView)
		{
		}

		public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
		{
			// Stopping first means a burst of quick changes leads to a single delayed call, and an
			// invalid range cancels the pending call without starting another.
			_timer?.Stop();

			if (newScrollRange.IsValid)
			{
				_lastListView = scrollableListView;
				_lastScrollRange = newScrollRange;
				// The delay is truncated to whole milliseconds; for example, 250.9 ms becomes 250.
				_timer = _timerFactory.CreateTimer(OnScrollRangeChangedDelayed, (int) DelayInterval.TotalMilliseconds, false);
				_timer.Start();
			}
			else
			{
				_timer = null;
			}
		}

		private void OnScrollRangeChangedDelayed()
		{
			if (_lastListView != null && _lastScrollRange != null)
				OnScrollRangeChangedDelayed(_lastListView, _lastScrollRange.Value);
		}

		/// <summary>
		/// Only the pending timer is stopped; the recorded view and range are kept.
		/// </summary>
		public virtual void Dispose()
		{
			_timer?.Stop();
		}
	}
}

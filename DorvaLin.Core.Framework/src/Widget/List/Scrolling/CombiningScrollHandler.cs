/*
 * Sends every IScrollHandler callback on to a fixed array of handlers, in the order they were
 * passed to the constructor, so several behaviours can share one list view.
 */
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
	public class CombiningScrollHandler : IScrollHandler
	{
		private readonly IScrollHandler[] _scrollHandlers;

		/// <summary>
		/// Passing no handlers makes every callback do nothing.
		/// </summary>
		public CombiningScrollHandler(params IScrollHandler[] scrollHandlers)
		{
			_scrollHandlers = scrollHandlers;
		}

		public void OnAttached(IScrollableListView scrollableListView)
		{
			foreach (var scrollHandler in _scrollHandlers)
				scrollHandler.OnAttached(scrollableListView);
		}

		public void OnItemsChanged(IScrollableListView scrollableListView)
		{
			foreach (var scrollHandler in _scrollHandlers)
				scrollHandler.OnItemsChanged(scrollableListView);
		}

		public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
		{
			foreach (var scrollHandler in _scrollHandlers)
				scrollHandler.OnScrollRangeChanged(scrollableListView, newScrollRange);
		}

		/// <summary>
		/// If one handler throws while being disposed, the loop stops and later handlers are not
		/// disposed.
		/// </summary>
		public void Dispose()
		{
			foreach (var scrollHandler in _scrollHandlers)
				scrollHandler.Dispose();
		}
	}
}

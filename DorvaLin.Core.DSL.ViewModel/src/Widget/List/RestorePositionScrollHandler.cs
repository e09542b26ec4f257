/*
 * Saves the list's scroll range into a view state on every change and scrolls back to the saved
 * first visible index when the list is attached. The view state is fetched through a delegate each
 * time, and Dispose drops the delegate so later callbacks do nothing.
 */
using System;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class RestorePositionScrollHandler : IScrollHandler
    {
        private Func<IViewState> _viewStateFunc;

        public RestorePositionScrollHandler(Func<IViewState> viewStateFunc)
        {
            _viewStateFunc = viewStateFunc;
        }

        public void OnAttached(IScrollableListView scrollableListView)
        {
            // Only a valid saved range is restored; the scroll is skipped when nothing was stored.
            if (_viewStateFunc != null &&
                _viewStateFunc.Invoke().TryGetStateItem(out ScrollRange savedScrollRange) &&
                savedScrollRange.IsValid)
            {
                scrollableListView.ScrollToItem(savedScrollRange.FirstVisibleIndex, false);
            }
        }

        public void OnItemsChanged(IScrollableListView scrollableListView)
        {

        }

        public void OnScrollRangeChanged(IScrollableListView scrollableListView, ScrollRange newScrollRange)
        {
            _viewStateFunc?.Invoke().SetStateItem(newScrollRange);
        }

        public void Dispose()
        {
            _viewStateFunc = null;
        }
    }
}

/*
 * RecyclerView counterpart of the list scroll binding. A ScrollNotifierListener added to the
 * recycler view forwards each scroll to the current ScrollHandlerNotifier, and an
 * IBindableAdapter's ItemsChanged event forwards valid item changes. Each bound IScrollHandler
 * replaces the notifier, which is created only when the recycler view implements
 * IScrollableListView. Dispose removes and disposes the listener, detaches from the adapter held
 * at that time, and disposes the notifier.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class RecyclerViewScrollHandlerNotifierTargetBinding : MvxAndroidTargetBinding
    {
        private RecyclerView.OnScrollListener _scrollListener;
        private ScrollHandlerNotifier _scrollHandlerNotifier;

        private RecyclerView RecyclerView => Target as RecyclerView;

        public RecyclerViewScrollHandlerNotifierTargetBinding(object target) : base(target)
        {
            RecyclerView recyclerView = RecyclerView;
            // With a target that is not a RecyclerView nothing is hooked, and Dispose finds
            // nothing to remove.
            if (recyclerView == null)
                return;

            // The lambda reads the field on each scroll, so it follows the notifier replacements
            // that SetValueImpl makes later.
            _scrollListener = new ScrollNotifierListener(() => _scrollHandlerNotifier?.OnScrollRangeChanged());
            recyclerView.AddOnScrollListener(_scrollListener);
 
            // The adapter is read only at construction; an adapter set later is not subscribed.
            var bindableAdapter = recyclerView.GetAdapter() as IBindableAdapter;
            if (bindableAdapter != null)
            {
                bindableAdapter.ItemsChanged += AdapterOnItemsChanged;
            }
        }

        public override Type TargetType => typeof(IScrollHandler);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Dispose of any existing ScrollHandlerNotifier 

            if (_scrollHandlerNotifier != null)
            {
                _scrollHandlerNotifier.Dispose();
                // Clearing the field keeps scroll and item callbacks from reaching the disposed
                // notifier if the new value yields none.
                _scrollHandlerNotifier = null;
            }

            var scrollableView = RecyclerView as IScrollableListView;

            // It is not valid to bind to IScrollHandler and have the listview not support IScrollableListView 

            if (scrollableView != null)
            {
                var scrollHandler = value as IScrollHandler;

                if (scrollHandler != null)
                    _scrollHandlerNotifier = new ScrollHandlerNotifier(scrollableView, scrollHandler);
            }
        }

        private void AdapterOnItemsChanged(IBindableAdapter adapter, bool itemsValid)
        {
            // Item changes reported as not valid are ignored.
            if (itemsValid)
                _scrollHandlerNotifier?.OnItemsChanged();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var recyclerView = RecyclerView;
                if (recyclerView != null)
                {
                    if (_scrollListener != null)
                    {
                        recyclerView.RemoveOnScrollListener(_scrollListener);
                        // The listener is removed before it is disposed, so the recycler view no
                        // longer calls into it.
                        _scrollListener.Dispose();
                    }
                    _scrollListener = null;

                    // Read again at disposal, so the handler is removed from whichever adapter the
                    // recycler view holds then.
                    var bindableAdapter = recyclerView.GetAdapter() as IBindableAdapter;
                    if (bindableAdapter != null)
                    {
                        bindableAdapter.ItemsChanged -= AdapterOnItemsChanged;
                    }
                }

                _scrollHandlerNotifier?.Dispose();
                _scrollHandlerNotifier = null;
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Adapts the RecyclerView scroll callback to a plain action; dx and dy are not used.
        /// </summary>
        public class ScrollNotifierListener : RecyclerView.OnScrollListener
        {
            private Action _updateScrollRangeAction;

            public ScrollNotifierListener(Action updateScrollRangeAction)
            {
                _updateScrollRangeAction = updateScrollRangeAction;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                _updateScrollRangeAction?.Invoke();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Dropping the action releases its closure over the binding once the listener
                    // is disposed.
                    _updateScrollRangeAction = null;
                }

                base.Dispose(disposing);
            }
        }
    }
}

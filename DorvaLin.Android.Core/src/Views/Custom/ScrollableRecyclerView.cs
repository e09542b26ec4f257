/*
 * Adapts a RecyclerView to the IScrollableListView contract and adds optional row separators and
 * an opt-in touch interception event. Highlighting goes through an IBindableRecyclerViewAdapter,
 * and visible-range and scrolling calls go through a LinearLayoutManager. With any other adapter
 * or layout manager, these calls return without effect or report false. The first subscriber to
 * ItemTouchIntercepted marks a touch listener as required. From then on, the listener is added
 * whenever the view is attached to a window and removed on detach. Each intercepted touch is
 * wrapped in MotionEventArgs, and a subscriber that sets its Handler takes over the rest of that
 * gesture.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Android.Core.Views.Custom
{
    public class ScrollableRecyclerView : RecyclerView, IScrollableListView
    {
        /// <summary>
        /// Set by the first ItemTouchIntercepted subscription and never reset, so later attaches
        /// re-add the listener even after every handler has been removed.
        /// </summary>
        private bool _itemListenerRequired;
        /// <summary>
        /// Non-null only while the listener is registered with the RecyclerView; checked so it is
        /// never added twice.
        /// </summary>
        private ListControlItemTouchListener _itemTouchListener;
        /// <summary>
        /// Whether this is null is the whole ItemSeparatorsVisible state.
        /// </summary>
        private ItemDecoration _separatorItemDecoration;

        private EventHandler<MotionEventArgs> _itemTouchIntercepted;
        private IScrollHandler _scrollHandler;
        private RecyclerViewScrollHandlerNotifierTargetBinding _scrollHandlerBinding;

        /// <summary>
        /// Follows this list's scrolling and items for the handler, as the "RecyclerViewScrollHandler" binding does.
        /// </summary>
        public IScrollHandler ScrollHandler
        {
            get => _scrollHandler;
            set
            {
                _scrollHandler = value;
                // The binding is created on the first set and reused for every later value.
                _scrollHandlerBinding ??= new RecyclerViewScrollHandlerNotifierTargetBinding(this);
                _scrollHandlerBinding.SetValue(value);
            }
        }

        public bool ItemSeparatorsVisible
        {
            get => _separatorItemDecoration != null;
            // Setting the current state again is a no-op, so the decoration is never added twice.
            set => UpdateItemDecoration(value);
        }

        public event EventHandler<MotionEventArgs> ItemTouchIntercepted
        {
            add
            {
                // Subscribing while detached only marks the listener as required;
                // OnAttachedToWindow then adds it.
                SetupItemListener();
                _itemTouchIntercepted += value;
            }
            remove => _itemTouchIntercepted -= value;
        }

        public ScrollableRecyclerView(Context context) : base(context) { }
        public ScrollableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollableRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        private void UpdateItemDecoration(bool itemSeparatorsVisible)
        {
            // Returns early when the request matches the current state, e.g. asking for true while
            // a decoration already exists.
            if (itemSeparatorsVisible == (_separatorItemDecoration != null))
            {
                return;
            }

            if (!itemSeparatorsVisible)
            {
                RemoveItemDecoration(_separatorItemDecoration);
                _separatorItemDecoration = null;
            }
            else
            {
                _separatorItemDecoration = new ListControlItemDecoration(Context);
                AddItemDecoration(_separatorItemDecoration);
            }
        }

        private void SetupItemListener()
        {
            // After the first subscription this always returns here.
            if (_itemTouchListener != null || _itemListenerRequired)
            {
                return;
            }

            _itemListenerRequired = true;

            // WindowToken is null while the view is detached; in that case OnAttachedToWindow
            // attaches the listener later.
            if (WindowToken != null)
            {
                AttachItemTouchListener();
            }
        }

        private void OnInterceptItemTouchEvent(MotionEventArgs motionEventArgs)
        {
            _itemTouchIntercepted?.Invoke(this, motionEventArgs);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Re-adds the listener after a detach and reattach, but does nothing until a handler
            // has subscribed.
            AttachItemTouchListener();
        }

        protected override void OnDetachedFromWindow()
        {
            // Removed before the base detach; a fresh listener is created on the next attach.
            DetachItemTouchListener();
            base.OnDetachedFromWindow();
        }

        private void AttachItemTouchListener()
        {
            if (!_itemListenerRequired || _itemTouchListener != null)
            {
                return;
            }

            _itemTouchListener = new ListControlItemTouchListener(OnInterceptItemTouchEvent);
            AddOnItemTouchListener(_itemTouchListener);
        }

        private void DetachItemTouchListener()
        {
            // Copied to a local so the field can be cleared before the removal call.
            var itemTouchListener = _itemTouchListener;

            if (itemTouchListener == null)
            {
                return;
            }

            _itemTouchListener = null;
            RemoveOnItemTouchListener(itemTouchListener);
        }

        public void SetHighlightedItem(int itemIndex)
        {
            // With no adapter, or one that is not an IBindableRecyclerViewAdapter, highlighting is
            // a no-op.
            if (!(GetAdapter() is IBindableRecyclerViewAdapter adapter))
            {
                return;
            }

            // A negative index clears instead, matching ClearHighlightedItem.
            if (itemIndex < 0)
            {
                adapter.ClearSelections();

                return;
            }

            adapter.SetSelection(itemIndex);
        }

        public void ClearHighlightedItem()
        {
            (GetAdapter() as IBindableRecyclerViewAdapter)?.ClearSelections();
        }

        public bool TryGetDisplayedItems(out int firstDisplayedItemIndex, out int lastDisplayedItemIndex)
        {
            // Only LinearLayoutManager and its subclasses, such as GridLayoutManager, can report
            // positions; any other gives -1, -1 and false.
            if (!(GetLayoutManager() is LinearLayoutManager layoutManager))
            {
                firstDisplayedItemIndex = -1;
                lastDisplayedItemIndex = -1;

                return false;
            }

            // Either value can be RecyclerView.NoPosition (-1) when no item is shown.
            firstDisplayedItemIndex = layoutManager.FindFirstVisibleItemPosition();
            lastDisplayedItemIndex = layoutManager.FindLastVisibleItemPosition();

            return true;
        }

        public void ScrollToItem(int itemIndex, bool centerItem)
        {
            if (itemIndex < 0)
            {
                return;
            }

            // A height of 0 means the view is not laid out yet, so the centering offset would be
            // wrong; posting defers the scroll through the view's message queue.
            if (Height == 0)
            {
                Post(() => ScrollToItemInternal(itemIndex, centerItem));
            }
            else
            {
                ScrollToItemInternal(itemIndex, centerItem);
            }
        }

        public void ScrollToItemInternal(int itemIndex, bool centerItem)
        {
            if (!(GetLayoutManager() is LinearLayoutManager layoutManager))
            {
                return;
            }

            var offset = 0;

            if (centerItem)
            {
                // Centering assumes a 32-point row. For example, Height 1000 px and itemHeight 84
                // px give offset (1000 - 84) / 2 = 458, using integer division.
                var itemHeight = Context.ConvertPointsToPixels(32d);
                // Max with 0 keeps the offset from going negative when the view is shorter than
                // one row.
                offset = Math.Max(0, (Height - itemHeight) / 2);
            }

            // With centerItem false the offset stays 0, so the item is placed at the top.
            layoutManager.ScrollToPositionWithOffset(itemIndex, offset);
        }

        private class ListControlItemTouchListener : SimpleOnItemTouchListener
        {
            private Action<MotionEventArgs> _interceptTouchEventAction;
            /// <summary>
            /// The handler claimed during interception; it receives the remaining events of that
            /// gesture.
            /// </summary>
            private Action<MotionEvent> _eventHandler;

            public ListControlItemTouchListener(Action<MotionEventArgs> interceptTouchEventAction)
            {
                _interceptTouchEventAction = interceptTouchEventAction;
            }

            public override bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
            {
                // Reset on each intercept call so a handler claimed in an earlier gesture gets no
                // later events.
                _eventHandler = null;
                var motionEventArgs = new MotionEventArgs(motionEvent);
                _interceptTouchEventAction?.Invoke(motionEventArgs);

                // A subscriber claims the gesture by setting Handler. Returning true makes
                // RecyclerView send the following events to OnTouchEvent here instead of to its
                // children.
                if (motionEventArgs.Handler != null)
                {
                    _eventHandler = motionEventArgs.Handler;
                    return true;
                }

                return base.OnInterceptTouchEvent(recyclerView, motionEvent);
            }

            public override void OnTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
            {
                _eventHandler?.Invoke(motionEvent);
            }

            protected override void Dispose(bool disposing)
            {
                // Drops both delegates so the disposed listener no longer references the view or
                // the handler.
                if (disposing)
                {
                    _interceptTouchEventAction = null;
                    _eventHandler = null;
                }

                base.Dispose(disposing);
            }
        }

        private class ListControlItemDecoration : ItemDecoration
        {
            private readonly Drawable _dividerDrawable;

            public ListControlItemDecoration(Context context)
            {
                _dividerDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.Widget_AdaptiveList_Divider);
            }

            public override void OnDrawOver(Canvas canvas, RecyclerView parent,
                RecyclerView.State state)
            {
                var parentLeft = parent.PaddingLeft;
                var parentRight = parent.Width - parent.PaddingRight;
                var parentChildCount = parent.ChildCount;

                // Stops one before the last child, so dividers go between rows but not under the
                // last visible one; e.g. 5 children get 4 dividers.
                for (var i = 0; i < parentChildCount - 1; i++)
                {
                    var child = parent.GetChildAt(i);

                    if (child == null)
                    {
                        continue;
                    }

                    var layoutParams = child.LayoutParameters as RecyclerView.LayoutParams;
                    // The divider starts below the child's bottom margin, spans the parent's width
                    // inside its padding, and is as tall as the drawable's intrinsic height.
                    var bottomMargin = layoutParams?.BottomMargin ?? 0;
                    var top = child.Bottom + bottomMargin;
                    var bottom = top + _dividerDrawable.IntrinsicHeight;
                    _dividerDrawable.SetBounds(parentLeft, top, parentRight, bottom);
                    _dividerDrawable.Draw(canvas);
                }
            }
        }
    }
}

// Stand-in for the Android host API: androidx.recyclerview (RecyclerView, adapter, view holder, layout manager, decorations, scroll listeners).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public partial class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        Adapter _adapter;
        LayoutManager _layoutManager;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.DataSetChanged -= OnDataSetChanged;
            }
            _adapter = adapter;
            if (_adapter != null)
            {
                _adapter.DataSetChanged += OnDataSetChanged;
            }
            ShowItems();
            RequestLayout();
        }

        void OnDataSetChanged(object sender, EventArgs e) => ShowItems();

        // With no scrolling screen, every item has its view: one holder per item, made and bound by the adapter.
        void ShowItems()
        {
            // Old holders are detached but never passed to OnViewRecycled, and every view is made
            // anew, where RecyclerView reuses holders from its recycled pool.
            _holders.ForEach(holder => _adapter?.OnViewDetachedFromWindow(holder));
            RemoveAllViews();
            _holders.Clear();
            int count = _adapter?.ItemCount ?? 0;
            for (int position = 0; position < count; position++)
            {
                int viewType = _adapter.GetItemViewType(position);
                var holder = _adapter.OnCreateViewHolder(this, viewType);
                holder.ItemViewType = viewType;
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
                // Called right after AddView, even while the list itself is not attached to a
                // window, unlike RecyclerView, which waits for the window attach.
                _adapter.OnViewAttachedToWindow(holder);
            }
            // RecyclerView calls OnLayoutChildren from its layout pass; here it runs only when the
            // items are rebuilt, and OnLayout below does nothing.
            _layoutManager?.OnLayoutChildren(new Recycler(), new State { ItemCount = count });
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            // A manager set after the adapter gets no OnLayoutChildren call until the items are
            // rebuilt; RecyclerView lays out again with it, and throws IllegalArgumentException if
            // the manager already belongs to another list.
            _layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
            RequestLayout();
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
            // Listeners are only kept: nothing here scrolls, so OnScrolled and
            // OnScrollStateChanged are never called.
            _scrollListeners.Add(listener);
        }

        public void RemoveOnScrollListener(OnScrollListener listener)
        {
            _scrollListeners.Remove(listener);
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            // OnDraw and OnDrawOver are never called; decorations take part only through
            // GetItemOffsets in GetDecoratedBoundsWithMargins.
            _decorations.Add(decor);
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
            _decorations.Remove(decor);
        }

        // The child's bounds with the space its decorations take around it and its margins.
        public void GetDecoratedBoundsWithMargins(View view, Rect outBounds)
        {
            int left = 0, top = 0, right = 0, bottom = 0;
            var offsets = new Rect();
            foreach (var decoration in _decorations)
            {
                offsets.SetEmpty();
                decoration.GetItemOffsets(offsets, view, this, new State { ItemCount = _adapter?.ItemCount ?? 0 });
                left += offsets.Left;
                top += offsets.Top;
                right += offsets.Right;
                bottom += offsets.Bottom;
            }
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams margins)
            {
                left += margins.LeftMargin;
                top += margins.TopMargin;
                right += margins.RightMargin;
                bottom += margins.BottomMargin;
            }
            outBounds.Set(view.Left - left, view.Top - top, view.Right + right, view.Bottom + bottom);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        [Register("androidx/recyclerview/widget/RecyclerView$Adapter", DoNotGenerateAcw = true)]
        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public event EventHandler DataSetChanged;

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public void NotifyDataSetChanged()
            {
                DataSetChanged?.Invoke(this, EventArgs.Empty);
            }

            public void NotifyItemChanged(int position)
            {
                // Every item is rebuilt, not just the one at position as in RecyclerView.
                DataSetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ViewHolder", DoNotGenerateAcw = true)]
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;

            public int ItemViewType { get; internal set; }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$State", DoNotGenerateAcw = true)]
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$Recycler", DoNotGenerateAcw = true)]
        public sealed class Recycler : Java.Lang.Object
        {
            internal Recycler()
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutManager", DoNotGenerateAcw = true)]
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public int Width { get; private set; }

            public int Height { get; private set; }

            internal RecyclerView RecyclerView { get; set; }

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public abstract LayoutParams GenerateDefaultLayoutParams();

            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
            }

            public virtual bool CanScrollVertically() => false;

            public virtual int ScrollVerticallyBy(int dy, Recycler recycler, State state) => 0;

            public virtual int ComputeVerticalScrollRange(State state) => 0;

            public virtual int ComputeVerticalScrollOffset(State state) => 0;

            /// <summary>
            /// Only these properties change; RecyclerView's version also sets the list's measured
            /// size, and Width and Height stay 0 here until this is called.
            /// </summary>
            public virtual void SetMeasuredDimension(int widthSize, int heightSize)
            {
                Width = widthSize;
                Height = heightSize;
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemDecoration", DoNotGenerateAcw = true)]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            // The space the decoration takes around the item's view; none unless a decoration says so.
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.SetEmpty();
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$OnScrollListener", DoNotGenerateAcw = true)]
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$SmoothScroller", DoNotGenerateAcw = true)]
        public abstract class SmoothScroller : Java.Lang.Object
        {
            protected SmoothScroller(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            [Register("androidx/recyclerview/widget/RecyclerView$SmoothScroller$ScrollVectorProvider", "", "AndroidX.RecyclerView.Widget.RecyclerView/SmoothScroller/IScrollVectorProviderInvoker")]
            public interface IScrollVectorProvider : IJavaObject
            {
                PointF ComputeScrollVectorForPosition(int targetPosition);
            }
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    // Items one under another; every item is shown, so the first and last visible ones are the first and last items.
    [Register("androidx/recyclerview/widget/LinearLayoutManager", DoNotGenerateAcw = true)]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
        public const int Horizontal = 0;

        public LinearLayoutManager(Android.Content.Context context)
        {
        }

        /// <summary>
        /// reverseLayout is ignored.
        /// </summary>
        public LinearLayoutManager(Android.Content.Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; } = Vertical;

        /// <summary>
        /// LinearLayoutManager gives wrap content for both sides; here the width is match parent.
        /// </summary>
        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams() => new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public override bool CanScrollVertically() => Orientation == Vertical;

        public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;

        public int FindLastVisibleItemPosition() => ItemCount > 0 ? ItemCount - 1 : RecyclerView.NoPosition;

        /// <summary>
        /// Does nothing, so no scroll happens.
        /// </summary>
        public void ScrollToPositionWithOffset(int position, int offset)
        {
        }
    }

    public partial class RecyclerView
    {
        public const int NoPosition = -1;
    }
}

/*
 * NestedScrollView that holds a calendar page's grid, applies a starting vertical offset on its
 * first layout and then reports each scroll change through ScrolledToPosition.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    /// <summary>
    /// The Register attribute fixes the Java class name the view is known by on the Android side.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.calendar.CalendarScrollView")]
    public class CalendarScrollView : NestedScrollView
    {
        private bool _scrolledInitially;

        public int? InitialScrollPosition { get; set; }

        public delegate void ScrolledToPositionEventHandler(object sender, ScrolledToPositionEventArgs eventArgs);

        public event ScrolledToPositionEventHandler ScrolledToPosition;

        public CalendarScrollView(Context context) : base(context)
        {
        }

        public CalendarScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CalendarScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Only CalendarContentView children act, and each scrolls this view itself to (0,
        /// position).
        /// </summary>
        public void ScrollCalendarGrid(int position)
        {
            for (var childIndex = 0; childIndex < ChildCount; childIndex++)
                (GetChildAt(childIndex) as CalendarContentView)?.ScrollToPosition(this, position);
        }

        /// <summary>
        /// Positioning runs once. On the first layout the shared offset is used if it is set,
        /// otherwise each content child's start-of-day offset, and the flag is set even when no
        /// content child exists.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if(_scrolledInitially) return;
                
            if (InitialScrollPosition != null)
                ScrollCalendarGrid(InitialScrollPosition.Value);
            else
            {
                for (var childIndex = 0; childIndex < ChildCount; childIndex++)
                    (GetChildAt(childIndex) as CalendarContentView)?.ScrollToInitialPosition(this);
            }
            _scrolledInitially = true;
        }

        /// <summary>
        /// Changes reported before the flag is set are not broadcast, so a page's initial
        /// positioning does not move other pages.
        /// </summary>
        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if(!_scrolledInitially) return;
            var eventArgs = new ScrolledToPositionEventArgs(t);
            ScrolledToPosition?.Invoke(this, eventArgs);
        }
    }

    public class ScrolledToPositionEventArgs
    {
        public int VerticalPosition { get; set; }

        public ScrolledToPositionEventArgs(int verticalPosition)
        {
            VerticalPosition = verticalPosition;
        }
    }
}

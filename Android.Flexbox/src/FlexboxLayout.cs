// Stand-in for the flexbox library's FlexboxLayout (com.google.android.flexbox), which the binding doesn't hold:
// a layout that places its children in a row and wraps to a new row where the next child doesn't fit.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Flexbox
{
    [Register("com/google/android/flexbox/FlexboxLayout", DoNotGenerateAcw = true)]
    public class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context)
            : base(context)
        {
        }

        public FlexboxLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FlexboxLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected FlexboxLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Places visible children left to right using their measured sizes and wraps to a new row
        /// when the next one would pass the right padding edge.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Child positions are relative to this view, so only the width r - l is used and the
            // offsets l and t are dropped.
            int right = r - l - PaddingRight;
            int x = PaddingLeft;
            int y = PaddingTop;
            int rowHeight = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Gone children take no space and leave x and rowHeight unchanged.
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                // A child starting a row is always placed, even if wider than the row. For
                // example, with width 300, no padding and children 120 wide, the third starts at x
                // = 240 and 240 + 120 > 300, so it wraps to x = 0.
                if (x > PaddingLeft && x + child.MeasuredWidth > right)
                {
                    x = PaddingLeft;
                    y += rowHeight;
                    rowHeight = 0;
                }
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
                x += child.MeasuredWidth;
                // The row's height is its tallest child, so the next row starts below that one.
                rowHeight = Math.Max(rowHeight, child.MeasuredHeight);
            }
        }
    }
}

// Stand-in for the Android host API: RecyclerView's look-ups of item views and holders (every item has its holder on
// the host, see ShowItems), androidx.appcompat's ContextThemeWrapper, and Path arcs and closing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        readonly List<ViewHolder> _holders = new List<ViewHolder>();

        // The holder of the item at the adapter position, or null where there is none.
        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            return position >= 0 && position < _holders.Count ? _holders[position] : null;
        }

        // The topmost child whose bounds (moved by its translation) hold the point, or null.
        public Android.Views.View FindChildViewUnder(float x, float y)
        {
            for (int i = ChildCount - 1; i >= 0; i--)
            {
                var child = GetChildAt(i);
                if (x >= child.Left + child.TranslationX && x <= child.Right + child.TranslationX &&
                    y >= child.Top + child.TranslationY && y <= child.Bottom + child.TranslationY)
                {
                    return child;
                }
            }
            return null;
        }

        // The item view (a direct child of this list) that holds the view, or null when the view is not in this list.
        public Android.Views.View FindContainingItemView(Android.Views.View view)
        {
            var current = view;
            while (current != null)
            {
                if (current.Parent == this)
                {
                    return current;
                }
                current = current.Parent as Android.Views.View;
            }
            return null;
        }
    }
}

namespace AndroidX.AppCompat.View
{
    // A context with its own theme over another context.
    [Register("androidx/appcompat/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : Android.Views.ContextThemeWrapper
    {
        public ContextThemeWrapper(Context @base, int themeResId)
            : base(@base, themeResId)
        {
        }
    }
}

namespace Android.Graphics
{
    public partial class Path
    {
        // Adds the arc of the oval (angles in degrees, clockwise from the x axis) as short line pieces; unless
        // forceMoveTo, a line joins the current point to the arc's start.
        public void ArcTo(RectF oval, float startAngle, float sweepAngle, bool forceMoveTo)
        {
            float cx = (oval.Left + oval.Right) / 2f, cy = (oval.Top + oval.Bottom) / 2f;
            float rx = (oval.Right - oval.Left) / 2f, ry = (oval.Bottom - oval.Top) / 2f;
            for (int i = 0; i <= CurvePieces; i++)
            {
                double angle = (startAngle + sweepAngle * i / CurvePieces) * Math.PI / 180d;
                var x = cx + rx * (float)Math.Cos(angle);
                var y = cy + ry * (float)Math.Sin(angle);
                if (i == 0 && (forceMoveTo || Points.Count == 0))
                {
                    MoveTo(x, y);
                }
                else
                {
                    LineTo(x, y);
                }
            }
        }

        // Closes the current contour with a line back to its first point.
        public void Close()
        {
            if (Points.Count > 0)
            {
                Points.Add(Points[_contourStart]);
                _contourStart = Points.Count;
            }
        }

        int _contourStart;
    }
}

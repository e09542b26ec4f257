/*
 * An item decoration that draws a divider drawable under each laid-out child except the last,
 * stretched across the RecyclerView between its left and right padding. It draws over the children
 * and reserves no item offsets, so each divider covers the pixels just below the child's bottom
 * margin.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace DorvaLin.Android.Core.Views.Custom
{
    public class RecyclerViewSeparatorItemDecoration : RecyclerView.ItemDecoration
    {
        #region Instance Fields

        private readonly global::Android.Graphics.Drawables.Drawable _dividerDrawable;

        #endregion

        #region Constructors

        public RecyclerViewSeparatorItemDecoration(Context context)
        {
            _dividerDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.Widget_AdaptiveList_Divider);
        }

        #endregion

        #region Public Methods

        public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;

            var childCount = parent.ChildCount;
            // Stops at ChildCount - 1 so no divider follows the last visible child; with zero or
            // one child nothing is drawn.
            for (var i = 0; i < childCount - 1; i++)
            {
                var child = parent.GetChildAt(i);
                if (child == null) continue;
                
                var layoutParams = child.LayoutParameters as RecyclerView.LayoutParams;
                var boundsTop = child.Bottom + (layoutParams?.BottomMargin ?? 0);
                var boundsBottom = boundsTop +  _dividerDrawable.IntrinsicHeight;
                
                _dividerDrawable.SetBounds(left, boundsTop, right, boundsBottom);
                _dividerDrawable.Draw(canvas);
            }
        }

        #endregion
    }
}

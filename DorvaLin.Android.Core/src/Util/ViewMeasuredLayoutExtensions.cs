using Android.Views;

namespace DorvaLin.Android.Core.Util
{
    /// <summary>
    /// Layout steps of views that place their measured children themselves (CommandListItemView, SplitView).
    /// </summary>
    public static class ViewMeasuredLayoutExtensions
    {
        /// <summary>
        /// Lays the view out at the given top left corner with its measured size.
        /// </summary>
        public static void LayoutWithMeasuredSize(this View view, int left, int top)
        {
            view.Layout(left, top, left + view.MeasuredWidth, top + view.MeasuredHeight);
        }

        /// <summary>
        /// The top at which the view's measured height is centred in the given height.
        /// </summary>
        public static int CalculateCenteredTop(this View view, int height)
        {
            return (height - view.MeasuredHeight) / 2;
        }
    }
}

using Android.Graphics;
using Android.Views;

namespace DorvaLin.Android.Core.Util
{
    public static class ViewPointMapping
    {
        /// <summary>
        /// Maps a point given in the source view's coordinates into the target view's coordinates, through both
        /// views' positions in the window.
        /// </summary>
        public static Point MapPoint(this View target, View source, Point point)
        {
            var sourceLocation = new int[2];
            var targetLocation = new int[2];
            source.GetLocationInWindow(sourceLocation);
            target.GetLocationInWindow(targetLocation);

            return new Point(point.X + sourceLocation[0] - targetLocation[0], point.Y + sourceLocation[1] - targetLocation[1]);
        }
    }
}

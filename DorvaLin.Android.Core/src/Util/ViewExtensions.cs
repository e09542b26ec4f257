/*
 * Small helpers for views: hit-testing a touch against a child, applying point-based padding, and
 * storing an accessibility identifier.
 */
using Android.Graphics;
using Android.Views;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Util
{
    public static class ViewExtensions
    {
        public static bool EventIsInside(this ViewGroup motionEventOwnerView, View childView, MotionEvent motionEvent)
        {
            var rect = new Rect();
            // The child's drawing rect is in its own coordinates; offsetting converts it into the
            // owner's coordinate space, which the event's GetX/GetY are taken to be in.
            childView.GetDrawingRect(rect);
            motionEventOwnerView.OffsetDescendantRectToMyCoords(childView, rect);
            // Coordinates are truncated to int; Rect.Contains includes the left and top edges but
            // not the right and bottom.
            return rect.Contains((int)motionEvent.GetX(), (int)motionEvent.GetY());
        }

        public static void SetPadding(this View view, CrossThickness crossThickness)
        {
            // Each side is converted from points to pixels separately; unlike ToNativeThickness,
            // negative values are not clamped.
            view.SetPadding(view.Context.ConvertPointsToPixels(crossThickness.Left), view.Context.ConvertPointsToPixels(crossThickness.Top), view.Context.ConvertPointsToPixels(crossThickness.Right), view.Context.ConvertPointsToPixels(crossThickness.Bottom));
        }

        public static void SetAccessibilityId(this View view, string accessibilityId)
        {
            view.ContentDescription = accessibilityId;
        }
    }
}

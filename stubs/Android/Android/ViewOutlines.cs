// Stand-in for the Android host API: a view's elevation and outline provider (kept; the host draws no shadows), the
// scrollbar fading flag, and the ViewDetachedFromWindow event (raised after OnDetachedFromWindow).
using System;
using Android.Runtime;

namespace Android.Views
{
    public partial class View
    {
        public float Elevation { get; set; }

        public ViewOutlineProvider OutlineProvider { get; set; } = ViewOutlineProvider.Background;

        public bool ScrollbarFadingEnabled { get; set; } = true;

        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        void RaiseViewDetachedFromWindow()
        {
            ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View v)
            {
                V = v;
            }

            public View V { get; }
        }
    }

    // How a view's outline (for its shadow and clipping) is made.
    [Register("android/view/ViewOutlineProvider", DoNotGenerateAcw = true)]
    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        // The outline of the view's background.
        public static ViewOutlineProvider Background { get; } = new KindOutlineProvider();

        // The view's bounds as a rectangle.
        public static ViewOutlineProvider Bounds { get; } = new KindOutlineProvider();

        // The view's bounds inside its padding.
        public static ViewOutlineProvider PaddedBounds { get; } = new KindOutlineProvider();

        sealed class KindOutlineProvider : ViewOutlineProvider
        {
        }
    }
}

// Stand-in for the Android host API: the WebView constructors with a default style resource or the (deprecated)
// private-browsing flag (the map view of 010 passes them on); the host WebView keeps no style and no browsing mode.
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    public partial class WebView
    {
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr, bool privateBrowsing)
            : this(context, attrs, defStyleAttr)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs, defStyleAttr)
        {
        }
    }
}

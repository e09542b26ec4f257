// Stand-in for the Android host API: android.webkit.WebSettings zoom, viewport and file-URL access switches (the
// report viewer of 010 sets them); the host keeps the values, it renders no page.
namespace Android.Webkit
{
    public partial class WebSettings
    {
        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; } = true;

        public bool UseWideViewPort { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool AllowFileAccessFromFileURLs { get; set; }

        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }
}

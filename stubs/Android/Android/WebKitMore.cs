// Stand-in for the Android host API: android.webkit's cookie manager (its accept flags, kept per app and per web view),
// WebSettings.GetDefaultUserAgent (the system web view's user agent for this device) and WebView.StopLoading (the host's
// web view loads nothing, so there is nothing to stop); and Xamarin.Android's ICharSequence.SubSequence (a .NET string).
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;

namespace Android.Webkit
{
    [Register("android/webkit/CookieManager", DoNotGenerateAcw = true)]
    public partial class CookieManager : Java.Lang.Object
    {
        static readonly CookieManager _instance = new CookieManager();

        readonly ConditionalWeakTable<WebView, object> _thirdPartyAccepted = new ConditionalWeakTable<WebView, object>();
        bool _acceptCookie = true;

        CookieManager()
        {
        }

        public static CookieManager Instance => _instance;

        public void SetAcceptCookie(bool accept) => _acceptCookie = accept;

        public bool AcceptCookie() => _acceptCookie;

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
            _thirdPartyAccepted.Remove(webview);
            if (accept)
            {
                _thirdPartyAccepted.Add(webview, null);
            }
        }

        public bool AcceptThirdPartyCookies(WebView webview) => _thirdPartyAccepted.TryGetValue(webview, out _);
    }

    public partial class WebSettings
    {
        public static string GetDefaultUserAgent(Context context)
        {
            return "Mozilla/5.0 (Linux; Android " + Android.OS.Build.VERSION.Release + "; " + Android.OS.Build.Model
                + "; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Mobile Safari/537.36";
        }
    }

    public partial class WebView
    {
        public void StopLoading()
        {
        }
    }
}

namespace Java.Lang
{
    // Xamarin.Android's string-returning helpers over a Java char sequence.
    public static class ICharSequenceExtensions
    {
        // The characters from start (inclusive) to end (exclusive), as a .NET string.
        public static string SubSequence(this ICharSequence s, int start, int end)
        {
            return s.SubSequenceFormatted(start, end)?.ToString();
        }
    }
}

// Stand-in for the Android host API: android.webkit (WebView, WebSettings, WebViewClient, WebChromeClient and the requests they handle); no web engine runs here: a web view loads a page's http(s) URL through HTTP and reports it loaded to its client, keeps the scripts it is given and the objects it hands to the page, and runs no script.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Handler = Android.OS.Handler;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    [Register("android/webkit/ValueCallback", "", "Android.Webkit.IValueCallbackInvoker")]
    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    [Register("android/webkit/WebSettings", DoNotGenerateAcw = true)]
    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool DatabaseEnabled { get; set; }

        public bool AllowFileAccess { get; set; }

        public bool SafeBrowsingEnabled { get; set; } = true;

        /// <summary>
        /// Null until set, where Android returns the device's default user agent.
        /// </summary>
        public string UserAgentString { get; set; }
    }

    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public partial class WebView : ViewGroup
    {
        readonly Dictionary<string, Java.Lang.Object> _javascriptInterfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context)
            : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public WebViewClient WebViewClient { get; private set; }

        public WebChromeClient WebChromeClient { get; private set; }

        static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();

        // The last page loaded: its HTTP status and length, for the host.
        public string LoadedPage { get; private set; }

        // The scripts evaluated in the page, in order, and the objects handed to it by name: no script runs here.
        public List<string> EvaluatedScripts { get; } = new List<string>();

        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => _javascriptInterfaces;

        public virtual void LoadUrl(string url)
        {
            LoadUrl(url, null);
        }

        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Url = url;
            LoadedPage = null;
            Title = null;
            // Only http and https URLs load; any other URL just replaces Url and clears the page
            // and title, with no client callback.
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                new Handler(Android.OS.Looper.MainLooper).Post(() => WebViewClient?.OnPageStarted(this, url, null));
                Load(url, additionalHttpHeaders, null);
            }
        }

        // A page that asks for HTTP authentication is asked again with the credentials the client gives.
        void Load(string url, IDictionary<string, string> headers, string authorization)
        {
            var main = new Handler(Android.OS.Looper.MainLooper);
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (authorization != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            }
            Http.SendAsync(request).ContinueWith(async sent =>
            {
                var response = sent.IsFaulted ? null : sent.Result;
                var body = response == null ? null : await response.Content.ReadAsStringAsync();
                main.Post(() =>
                {
                    // A result that arrives after LoadUrl has moved to another URL is dropped.
                    if (Url != url)
                    {
                        return;
                    }
                    var challenge = response?.Headers.WwwAuthenticate.FirstOrDefault(header => header.Scheme == "Basic");
                    // Only a first Basic challenge goes to the client, and only when a client is
                    // set; a 401 on the retry finishes as an ordinary page.
                    if (response?.StatusCode == System.Net.HttpStatusCode.Unauthorized && challenge != null && authorization == null && WebViewClient != null)
                    {
                        var realm = challenge.Parameter?.Split('"').ElementAtOrDefault(1);
                        WebViewClient.OnReceivedHttpAuthRequest(this, new AuthRequest(credentials => Load(url, headers, credentials), () => Finish(url, response, body)), request.RequestUri.Host, realm);
                        return;
                    }
                    _authorization = authorization ?? _authorization;
                    // A failed request still ends in OnPageFinished, with the error message as
                    // body; OnReceivedError and OnReceivedHttpError are never called, unlike
                    // Android.
                    Finish(url, response, body ?? sent.Exception?.InnerException?.Message);
                });
            });
        }

        // The credentials the page was loaded with, which a browser sends again with the page's own requests.
        string _authorization;

        // What the page's script gets when it fetches a path relative to the page (for the host: no script runs here).
        public System.Net.Http.HttpResponseMessage Fetch(string path)
        {
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(new Uri(Url), path));
            if (_authorization != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", _authorization);
            }
            return Http.Send(request);
        }

        void Finish(string url, System.Net.Http.HttpResponseMessage response, string body)
        {
            LoadedPage = response == null ? "failed: " + body : (int)response.StatusCode + ", " + body.Length + " characters";
            Title = TitleOf(body);
            WebViewClient?.OnPageFinished(this, url);
        }

        sealed class AuthRequest : HttpAuthHandler
        {
            readonly Action<string> _proceed;
            readonly Action _cancel;

            public AuthRequest(Action<string> proceed, Action cancel)
            {
                _proceed = proceed;
                _cancel = cancel;
            }

            /// <summary>
            /// The credentials become a Basic header: the UTF-8 bytes of user:password, in base64.
            /// </summary>
            public override void Proceed(string username, string password) => _proceed("Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password)));

            public override void Cancel() => _cancel();
        }

        public virtual void LoadData(string data, string mimeType, string encoding)
        {
            // No page started or finished callback follows, unlike Android; base64 data is read as
            // UTF-8.
            Url = "data:" + mimeType + "," + data;
            var page = encoding == "base64" ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)) : data;
            LoadedPage = page.Length + " characters";
            Title = TitleOf(page);
        }

        // The page's title, as the page gives it.
        public string Title { get; private set; }

        static string TitleOf(string page) => page?.Split("<title>").ElementAtOrDefault(1)?.Split("</title>")[0];

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // Only the URL is kept: the data is ignored, and the title and loaded page stay as
            // they were.
            Url = baseUrl ?? "about:blank";
        }

        /// <summary>
        /// Does nothing, where Android reloads the current page.
        /// </summary>
        public virtual void Reload()
        {
        }

        // No script engine: the callback gets JavaScript's "null", as Android reports for a script with no value.
        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            EvaluatedScripts.Add(script);
            // The callback runs at once, before this method returns; Android calls it later on the
            // main thread.
            resultCallback?.OnReceiveValue(new Java.Lang.String("null"));
        }

        public virtual void AddJavascriptInterface(Java.Lang.Object @object, string name)
        {
            _javascriptInterfaces[name] = @object;
        }

        public virtual void RemoveJavascriptInterface(string name)
        {
            _javascriptInterfaces.Remove(name);
        }

        public virtual void SetWebViewClient(WebViewClient client)
        {
            WebViewClient = client;
        }

        public virtual void SetWebChromeClient(WebChromeClient client)
        {
            WebChromeClient = client;
        }

        /// <summary>
        /// Children are never positioned here.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }

    [Register("android/webkit/WebResourceRequest", "", "Android.Webkit.IWebResourceRequestInvoker")]
    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }

        bool IsForMainFrame { get; }

        string Method { get; }

        IDictionary<string, string> RequestHeaders { get; }
    }

    [Register("android/webkit/WebResourceResponse", DoNotGenerateAcw = true)]
    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }

        public string MimeType { get; }

        public string Encoding { get; }

        public System.IO.Stream Data { get; }

        public int StatusCode { get; set; } = 200;

        public string ReasonPhrase { get; set; }
    }

    [Register("android/webkit/WebResourceError", DoNotGenerateAcw = true)]
    public abstract class WebResourceError : Java.Lang.Object
    {
        public abstract ClientError ErrorCode { get; }

        public abstract string Description { get; }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
    }

    [Register("android/webkit/SslErrorHandler", DoNotGenerateAcw = true)]
    public class SslErrorHandler : Handler
    {
        public SslErrorHandler()
            : base(Android.OS.Looper.MainLooper)
        {
        }

        // No web engine waits on the answer.
        public virtual void Proceed()
        {
        }

        public virtual void Cancel()
        {
        }
    }

    [Register("android/webkit/HttpAuthHandler", DoNotGenerateAcw = true)]
    public class HttpAuthHandler : Handler
    {
        public HttpAuthHandler()
            : base(Android.OS.Looper.MainLooper)
        {
        }

        // A web view of the stand-in asks again with the credentials, or finishes with the refusal.
        public virtual void Proceed(string username, string password)
        {
        }

        public virtual void Cancel()
        {
        }
    }

    [Register("android/webkit/ClientCertRequest", DoNotGenerateAcw = true)]
    public abstract class ClientCertRequest : Java.Lang.Object
    {
        public abstract string Host { get; }

        public abstract int Port { get; }

        public abstract void Cancel();

        public abstract void Proceed(Java.Security.IPrivateKey privateKey, Java.Security.Cert.X509Certificate[] chain);

        public abstract void Ignore();
    }

    [Register("android/webkit/PermissionRequest", DoNotGenerateAcw = true)]
    public abstract class PermissionRequest : Java.Lang.Object
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
        public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

        public abstract Android.Net.Uri Origin { get; }

        public abstract string[] GetResources();

        public abstract void Grant(string[] resources);

        public abstract void Deny();
    }

    [Register("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request?.Url?.ToString());

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }

        // Android's default refuses a page with a certificate error.
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            handler.Cancel();
        }

        public virtual void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
        {
            handler.Cancel();
        }

        public virtual void OnReceivedClientCertRequest(WebView view, ClientCertRequest request)
        {
            request.Cancel();
        }
    }

    [Register("android/webkit/WebChromeClient", DoNotGenerateAcw = true)]
    public partial class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback)
        {
        }

        public virtual void OnHideCustomView()
        {
        }

        public virtual void OnPermissionRequest(PermissionRequest request)
        {
            request.Deny();
        }

        [Register("android/webkit/WebChromeClient$CustomViewCallback", "", "Android.Webkit.WebChromeClient/ICustomViewCallbackInvoker")]
        public interface ICustomViewCallback : IJavaObject
        {
            void OnCustomViewHidden();
        }
    }
}

namespace Android.Net.Http
{
    public enum SslErrorType
    {
        Notyetvalid = 0,
        Expired = 1,
        Idmismatch = 2,
        Untrusted = 3,
        DateInvalid = 4,
        Invalid = 5,
    }

    [Register("android/net/http/SslCertificate", DoNotGenerateAcw = true)]
    public partial class SslCertificate : Java.Lang.Object
    {
        public SslCertificate(Java.Security.Cert.X509Certificate certificate)
        {
            X509Certificate = certificate;
        }

        public Java.Security.Cert.X509Certificate X509Certificate { get; }
    }

    [Register("android/net/http/SslError", DoNotGenerateAcw = true)]
    public partial class SslError : Java.Lang.Object
    {
        public SslError(SslErrorType error, SslCertificate certificate, string url)
        {
            PrimaryError = error;
            Certificate = certificate;
            Url = url;
        }

        public SslErrorType PrimaryError { get; }

        public SslCertificate Certificate { get; }

        public string Url { get; }
    }
}

/*
 * Hosts web content and connects it to the app's web channel. Setting Channel registers the
 * control with the channel's registrar and injects the channel's native bridge as a JavaScript
 * object. An inner client reports page progress to the channel and answers certificate, SSL and
 * HTTP auth challenges through the channel's security object. The same client routes link clicks,
 * opening links on another scheme, host or port externally when that is enabled. Script calls are
 * posted to the main thread. Detaching from the window unloads everything unless reusing was
 * enabled first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using VelreRa.Logging;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Widget.Embedded;
using DorvaLin.Android.Core.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Android.Core.Views.Controls.Web
{
    /// <summary>
    /// Provides WebView capabilities to an Android application.
    /// </summary>
    [Register("dorvaLin.android.core.views.controls.web.WebViewControl")]
    public class WebViewControl :
        NestedScrollableWebView, ICrossWebViewControl, IConditionalReusableView
    {
        /// <summary>
        /// The inner client holds only delegates back to this control. Unload disposes it and sets
        /// the field to null.
        /// </summary>
        private WebViewControlClient _client;

        private Uri _uri;
        private IWebViewChannel _channel;
        /// <summary>
        /// The token disposes the control's registration with the current registrar. At most one
        /// registration is held at a time.
        /// </summary>
        private WebViewControlRegistrationToken _registrationToken;

        private string _bridgeName;
        /// <summary>
        /// This field and _bridgeName record the injected bridge, so a later channel change can
        /// remove it by name.
        /// </summary>
        private WebViewNativeBridgeWebObject _bridgeWebObject;

        private bool _reusingEnabled;

        private static readonly ILogger Logger = LogManager.Get<WebViewControl>();

        /// <summary>
        /// These are the names of every injected JavaScript object, used to remove exactly those
        /// names again.
        /// </summary>
        private readonly ISet<string> _webObjectNames = new HashSet<string>();

        /// <summary>
        /// The handler is created on first script call. Unload sets it to null, after which the
        /// script methods post nothing.
        /// </summary>
        private Lazy<Handler> _mainLooperHandler = new Lazy<Handler>(() => new Handler(Looper.MainLooper));

        public WebViewControl(Context context) : base(context)
        {
            Setup();
        }

        public WebViewControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public WebViewControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        private void Setup()
        {
            // On platform versions below Lollipop (API 21), third-party cookies were blocked by default. In order to get authentication cookies to set, we need to
            // enable them here, otherwise we'll run into authentication loops
            CookieManager.Instance.SetAcceptCookie(true);
            // This applies only to this WebView instance. The global setting above covers
            // first-party cookies.
            CookieManager.Instance.SetAcceptThirdPartyCookies(this, true);

            // The client reads the channel through a delegate at each callback, so later Channel
            // assignments take effect without replacing the client.
            _client = new WebViewControlClient(() => _channel, OnNavigationStarted, OnNavigationCompleted, HandleUrlLoading);
            SetWebViewClient(_client);
            SetWebChromeClient(new WebChromeClient());

            Settings.JavaScriptEnabled = true;

            // Needs to be enabled, in order for the JavaScript -> Native channel to work
            Settings.DomStorageEnabled = true;

            // Needed to handle alert, prompt and confirmation requests
            Settings.DatabaseEnabled = true;

            // Disable safe browsing as it may interfere with client certificate authentication.
            // However, this option only exists on Oreo (API 26) or later
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Settings.SafeBrowsingEnabled = false;
            }

            // The flag is static, so the user agent string is logged once per process rather than
            // once per control.
            if (!WebViewVersionLogged)
            {
                Logger.Info("System WebView: " + WebSettings.GetDefaultUserAgent(Context));
                WebViewVersionLogged = true;
            }

            this.SetAccessibilityId("WebViewControl");
        }

        /// <summary>
        /// False maps to Gone rather than Invisible, so a hidden control takes no layout space.
        /// </summary>
        public bool Visible
        {
            get => Visibility == ViewStates.Visible;
            set => Visibility = value ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Assigning always loads the address, so setting the same value reloads the page. A null
        /// value is stored but nothing is loaded.
        /// </summary>
        public Uri Uri
        {
            get => _uri;
            set
            {
                _uri = value;
                Navigate();
            }
        }

        public bool OpenLinksExternally { get; set; }

        public void Stop()
        {
            StopLoading();
        }

        /// <summary>
        /// The script runs on the main looper while the caller awaits the execution callback. An
        /// exception thrown by EvaluateJavascript is logged rather than rethrown.
        /// </summary>
        public async Task ExecuteScriptAsync(string script)
        {
            var executionCallback = new WebViewExecutionCallback();

            // Calls to WebView methods need to happen from the main thread, otherwise Android will throw an exception. When called via Binding, they
            // will occur on the main thread anyway, but the script provider may run on a background thread (e.g. login workflow events)
            _mainLooperHandler?.Value.Post(() =>
            {
                try
                {
                    EvaluateJavascript(script, executionCallback);
                }
                catch (Exception error)
                {
                    Logger.Error("Failed to execute script.", error);
                }
            });

            await executionCallback.WhenFinishedAsync();
        }

        /// <summary>
        /// The value the WebView reports to the callback is turned into a T by the callback's
        /// GetResultAsync&lt;T&gt;, which this method awaits.
        /// </summary>
        public async Task<T> EvaluateScriptAsync<T>(string script)
        {
            var valueCallback = new WebViewValueCallback();

            // Calls to WebView methods need to happen from the main thread, otherwise Android will throw an exception. When called via Binding, they
            // will occur on the main thread anyway, but the script provider may run on a background thread (e.g. login workflow events)
            _mainLooperHandler?.Value.Post(() =>
            {
                try
                {
                    EvaluateJavascript(script, valueCallback);
                }
                catch (Exception error)
                {
                    Logger.Error("Failed to execute script.", error);
                }
            });

            return await valueCallback.GetResultAsync<T>();
        }

        public void RequestInputFocus()
        {
            RequestFocus();
            this.ShowKeyboard();
        }

        #region Channel

        /// <summary>
        /// Each assignment re-registers the control and replaces the native bridge. Assigning null
        /// clears both.
        /// </summary>
        public IWebViewChannel Channel
        {
            get => _channel;
            set
            {
                _channel = value;
                OnChannelChanged();
            }
        }

        private void OnChannelChanged()
        {
            OnControlRegistrarChanged(Channel?.ControlRegistrar);
            // A channel that is not an IBridgedWebViewChannel gives a null bridge, which removes
            // any bridge injected earlier.
            OnNativeBridgeChanged((Channel as IBridgedWebViewChannel)?.NativeBridge);
        }

        #endregion

        #region Registry

        /// <summary>
        /// The old registration is disposed before the new one is made. A null registrar leaves the
        /// control unregistered.
        /// </summary>
        private void OnControlRegistrarChanged(WebViewControlRegistrar controlRegistrar)
        {
            // Register web view control with native bridge registry (if any registry was set)
            _registrationToken?.Dispose();
            _registrationToken = controlRegistrar?.Invoke(this);
        }

        private void UnregisterControl()
        {
            _registrationToken?.Dispose();
            _registrationToken = null;
        }

        #endregion

        #region Bridge

        /// <summary>
        /// The previous bridge is removed first, then the new one is added. For example, switching
        /// from a bridge named A to one named B removes A and injects B, while a null bridge only
        /// removes A.
        /// </summary>
        private void OnNativeBridgeChanged(IWebViewNativeBridge nativeBridge)
        {
            if (_bridgeWebObject != null && !string.IsNullOrEmpty(_bridgeName))
            {
                UnregisterWebObject(_bridgeName);

                _bridgeWebObject = null;
                _bridgeName = null;
            }

            if (nativeBridge != null)
            {
                _bridgeName = nativeBridge.ObjectName;
                _bridgeWebObject = new WebViewNativeBridgeWebObject(nativeBridge);

                RegisterWebObject(_bridgeName, _bridgeWebObject);
            }
        }

        #endregion

        #region Web Objects

        /// <summary>
        /// The name is tracked in the set so that UnregisterWebObject and UnregisterWebObjects can
        /// remove it later.
        /// </summary>
        public void RegisterWebObject(string name, Java.Lang.Object webObject)
        {
            _webObjectNames.Add(name);
            AddJavascriptInterface(webObject, name);
        }

        /// <summary>
        /// Only names added through RegisterWebObject are removed. An unknown name is ignored.
        /// </summary>
        public void UnregisterWebObject(string name)
        {
            if (_webObjectNames.Remove(name))
            {
                RemoveJavascriptInterface(name);
            }
        }

        private void UnregisterWebObjects()
        {
            foreach (var name in _webObjectNames)
            {
                RemoveJavascriptInterface(name);
            }

            // The set is cleared after removal, so a later UnregisterWebObject on the same names
            // finds nothing.
            _webObjectNames.Clear();
        }

        #endregion

        private void Navigate()
        {
            Navigate(Uri);
        }

        /// <summary>
        /// A null address is ignored. This overload does not change the Uri property, which stays
        /// the reference for deciding what opens externally.
        /// </summary>
        public void Navigate(Uri uri)
        {
            if (uri == null)
            {
                return;
            }

            LoadUrl(uri.ToString());
        }

        private void OnNavigationStarted()
        {
        }

        private void OnNavigationCompleted()
        {
        }
        
        /// <summary>
        /// Returning true tells the WebView the link was handled here. False lets the WebView load
        /// it itself, including when no app can open the link.
        /// </summary>
        private bool HandleUrlLoading(global::Android.Net.Uri uri)
        {
            if (!ShouldOpenUriExternally(uri))
            {
                return false;
            }

            var intent = new Intent(Intent.ActionView, uri);
            // Starting an activity from the application context, which is not an Activity,
            // requires the new-task flag.
            intent.SetFlags(ActivityFlags.NewTask);

            try
            {
                global::Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException error)
            {
                Logger.Error("Failed to open URL intent from WebViewControl", error);
                return false;
            }

            return true;
        }

        private bool ShouldOpenUriExternally(global::Android.Net.Uri uri)
        {
            // With Uri set to https on host A without a port, a link to host A with no port has
            // Port -1. It stays inside because the current Uri uses its default port. A link on
            // another host or over http opens externally, as does any link while Uri is null,
            // because its scheme differs from null.
            return OpenLinksExternally && uri != null && (uri.Scheme != Uri?.Scheme || uri.Host != Uri?.Host || !(uri.Port == Uri?.Port || (uri.Port == -1 && Uri?.IsDefaultPort == true)));
        }

        /// <summary>
        /// Unless EnableReusing was called first, detaching unloads the control, after which its
        /// client, handler and bridge are gone.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            if (!_reusingEnabled)
            {
                Unload();
            }
            
            base.OnDetachedFromWindow();
        }

        public void EnableReusing()
        {
            _reusingEnabled = true;
        }

        /// <summary>
        /// Web objects and the registration are removed first. Setting Channel to null then finds
        /// nothing left to unregister: the token is already null and the bridge name is no longer
        /// in the set. Only the bridge fields are reset.
        /// </summary>
        public void Unload()
        {
            UnregisterWebObjects();
            UnregisterControl();

            Channel = null;

            SetWebViewClient(null);
            SetWebChromeClient(null);

            // The client is detached from the WebView before being disposed. Disposing it drops
            // its delegates back to this control.
            _client?.Dispose();
            _client = null;

            _mainLooperHandler = null;

            // Try to release anything the WebView might hold onto.
            LoadUrl("about:blank");
        }

        /// <summary>
        /// The flag is shared by all instances.
        /// </summary>
        private static bool WebViewVersionLogged = false;

        private class WebViewControlClient : WebViewClient
        {
            private Func<IWebViewChannel> _getChannelFunc;
            private Action _onNavigationStarted;
            private Action _onNavigationCompleted;
            private Func<global::Android.Net.Uri, bool> _urlLoadingDelegate;

            public WebViewControlClient(Func<IWebViewChannel> getChannelFunc, Action onNavigationStarted, Action onNavigationCompleted, Func<global::Android.Net.Uri, bool> urlLoadingDelegate)
            {
                _getChannelFunc = getChannelFunc;
                _onNavigationStarted = onNavigationStarted;
                _onNavigationCompleted = onNavigationCompleted;
                _urlLoadingDelegate = urlLoadingDelegate;
            }

            /// <summary>
            /// The channel is looked up at each event, so progress goes to whichever channel is
            /// current when the page starts.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                _getChannelFunc?.Invoke()?.ProgressTracker?.Start();
                _onNavigationStarted?.Invoke();
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                _getChannelFunc?.Invoke()?.ProgressTracker?.Finish();
                _onNavigationCompleted?.Invoke();
            }

            /// <summary>
            /// Only a failure of the main frame replaces the page with the error page. Errors on
            /// subresources are just logged.
            /// </summary>
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                Logger.Error($"Received WebView error {error.ErrorCode}: " + error.Description);

                if (request.IsForMainFrame)
                {
                    LoadErrorPage(view);
                }
            }

            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                Logger.Error($"Received WebView HTTP error {errorResponse.StatusCode} {errorResponse.ReasonPhrase} for {request.Url}");

                // A 401 on the main frame is only logged and leaves the page as it is. Any other
                // HTTP error status on the main frame shows the error page.
                if (request.IsForMainFrame && errorResponse.StatusCode != 401)
                {
                    LoadErrorPage(view);
                }
            }

            public override void OnReceivedClientCertRequest(WebView view, ClientCertRequest request)
            {
                var webSecurity = _getChannelFunc?.Invoke()?.Security;
                // The request is cancelled if there is no security object, no certificate for this
                // host and port, or if the key or certificate cannot be converted to the Java
                // types that Proceed needs.
                if (webSecurity == null ||
                    !webSecurity.TryGetClientCertificate(request.Host, request.Port, out var crossCertificate) ||
                    !crossCertificate.PrivateKey.TryGetAs<Java.Security.IPrivateKey>(out var privateKey) ||
                    !crossCertificate.TryGetAs<Java.Security.Cert.X509Certificate>(out var certificate))
                {
                    request.Cancel();
                    return;
                }

                // The chain passed on is the single client certificate.
                request.Proceed(privateKey, new [] { certificate });
            }


            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                // Get platform certificate from Android API (using private API)
                var x509CertificateBinary = SslCertificate.SaveState(error.Certificate).GetByteArray("x509-certificate");
                if (x509CertificateBinary == null)
                {
                    base.OnReceivedSslError(view, handler, error);
                    return;
                }

                var certificate = new Platform.Cryptography.CrossCertificate(x509CertificateBinary);

                var webSecurity = _getChannelFunc?.Invoke()?.Security;
                // The error is ignored only when the channel's security accepts the server
                // certificate.
                if (webSecurity != null && webSecurity.VerifyServerCertificate(certificate))
                {
                    handler.Proceed();
                    return;
                }

                // Manual and platform-specific verification failed, so forward request
                // to Android WebView default handling. Most likely, the error will be passed
                // to the WebViewClient implementation, which might be able to handle invalid certificates.
                base.OnReceivedSslError(view, handler, error);
            }

            public override void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
            {
                var webSecurity = _getChannelFunc?.Invoke()?.Security;
                // Credentials are looked up by host alone, with null as the second argument.
                // Without a match the request is cancelled.
                if (webSecurity != null && webSecurity.TryGetCredentials(host, null, out var credentials))
                {
                    handler.Proceed(credentials.Username, credentials.Password);
                    return;
                }

                handler.Cancel();
            }

            /// <summary>
            /// This overload takes the request object, and the one below takes a string. Both ask
            /// the same delegate. A null request passes a null address, which is never opened
            /// externally.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (HandleUrlLoading(request?.Url))
                {
                    return true;
                }

                return base.ShouldOverrideUrlLoading(view, request);
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (HandleUrlLoading(global::Android.Net.Uri.Parse(url)))
                {
                    return true;
                }

                return base.ShouldOverrideUrlLoading(view, url);
            }

            private bool HandleUrlLoading(global::Android.Net.Uri uri)
            {
                // After Dispose the delegate is null, so every link is left to the WebView.
                return _urlLoadingDelegate?.Invoke(uri) ?? false;
            }

            private void LoadErrorPage(WebView webView)
            {
                var errorHtml =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>" +
                    DorvaLin.Core.Base.Resource.Strings.Strings.ErrorMessageUnknownError +
                    "<br/>" +
                    DorvaLin.Core.Base.Resource.Strings.Strings.ErrorMessageConnectionProblem +
                    "</body></html>";

                // The page is base64-encoded so that characters such as '#' or '%' in the
                // localized messages are not read as URL syntax by LoadData.
                var encodedHtml = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(errorHtml));
                webView.LoadData(encodedHtml, "text/html; charset=utf-8", "base64");
            }

            /// <summary>
            /// Dropping the delegates removes the client's references to the control, so the client
            /// no longer keeps it alive.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _onNavigationStarted = null;
                    _onNavigationCompleted = null;
                    _urlLoadingDelegate = null;
                    _getChannelFunc = null;
                }
                
                base.Dispose(disposing);
            }
        }
    }
}

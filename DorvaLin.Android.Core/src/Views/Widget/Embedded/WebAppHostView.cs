/*
 * Hosts a web app or web widget in an Android WebView whose state comes from a view model through
 * MvvmCross bindings. SetBindings wires the view model's values onto the view. Setting WebAppApi
 * registers a JavaScript interface object, then either evaluates the API script at once or
 * registers a lazy initializer object that can trigger it later. Setting WebViewUrl reloads the
 * page. The content object is attached to the view model on binding and on window attach, and
 * detached on window detach; unless reuse was enabled, detaching also unloads the view. Two nested
 * clients handle page notifications, security callbacks, external links, full-screen video,
 * popups, file picking and camera requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Net.Http;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using VelreRa.Collection;
using VelreRa.Extensions;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Java.Lang;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Web.WebApp;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;
using DorvaLin.Core.Framework.WebApp.Api;
using String = DorvaLin.Core.Base.Resource.Strings.Strings;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Debug = System.Diagnostics.Debug;
using Resource = Android.Resource;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
    /// <summary>
    /// Registered as the widget view for both view model types, so one WebView implementation
    /// serves frame and widget content alike.
    /// </summary>
    [WidgetViewFor(typeof(WebAppFrameViewModel))]
    [WidgetViewFor(typeof (WebWidgetViewModel))]
    public class WebAppHostView : NestedScrollableWebView, IBindingOwnerWidgetView, IScrollableWidgetView, IWebFrameView, IReusableWidgetView, IConditionalReusableView
    {
        /// <summary>
        /// Keeps the caller's context, possibly an Activity, while the base WebView gets the
        /// application context; the chrome client uses this one to build its dialogs.
        /// </summary>
        private readonly Context _context;
        private WebAppHostWebViewClient _webViewClient;
        private WebAppHostWebChromeClient _webChromeClient;
        /// <summary>
        /// Names of every JavaScript interface added through RegisterWebObject, kept so
        /// UnregisterWebObjects can remove them all; a name registered twice is listed twice.
        /// </summary>
        private readonly IList<string> _webObjectNames = new List<string>();
        private IWebAppSerializedApi _webAppApi;
        private string _webViewUrl;
        private IHtmlFrameContent _content;
        private bool _contentHidden;
        private Color _webBackgroundColor;
        private const string CUSTOM_DATA_SCHEME = "dorvalin://data/";
        /// <summary>
        /// Set only by EnableReusing and never reset here; while true, detaching from the window
        /// keeps the clients and loaded page alive.
        /// </summary>
        private bool _reusingEnabled;

        public global::Android.Views.LayoutInflater LayoutInflater { get; }
        public IMvxBindingContext BindingContext { get; set; }
        /// <summary>
        /// The setter injects the API at once, and InitializeApi reads both lazy-initialization
        /// properties, so those must be set first; SetBindings binds them before this one. A null
        /// value fails in InjectApiObject, which reads ApiObjectName.
        /// </summary>
        public IWebAppSerializedApi WebAppApi
        {
            get => _webAppApi;
            set
            {
                _webAppApi = value;
                InitializeApi();
            }
        }
        /// <summary>
        /// Every assignment reloads, even with an unchanged value; a null URL fails in Reload's
        /// StartsWith call.
        /// </summary>
        public string WebViewUrl
        {
            get => _webViewUrl;
            set
            {
                _webViewUrl = value;
                Reload();
            }
        }
        /// <summary>
        /// Null once Unload has disposed the client.
        /// </summary>
        public WebViewNotifiers Notifiers => _webViewClient?.Notifiers;
        public bool LazyApiInitializationAvailable { get; set; }
        public string LazyApiInitializerObjectName { get; set; }
        public ObservableDictionary<string, string> RequestHeaders { get; set; }
        public ObservableDictionary<string, string> Cookies { get; set; }
        /// <summary>
        /// Mirrors WebViewUrl, so it reports the current URL rather than the first one loaded.
        /// </summary>
        public string StartUrl => WebViewUrl;
        /// <summary>
        /// Hiding does not change Visibility; UpdateContentVisibility paints an opaque foreground
        /// over the page instead.
        /// </summary>
        public bool ContentHidden
        {
            get => _contentHidden;
            set
            {
                _contentHidden = value;
                UpdateContentVisibility();
            }
        }
        /// <summary>
        /// UpdateContentVisibility reads this color only when hiding, so a color change while
        /// hidden leaves the overlay's old color until ContentHidden is set again.
        /// </summary>
        public Color WebBackgroundColor
        {
            get => _webBackgroundColor;
            set
            {
                _webBackgroundColor = value;
                SetBackgroundColor(_webBackgroundColor.ToAndroidColor());
            }
        }

        /// <summary>
        /// LayoutInflater stays null when the context is not an Activity.
        /// </summary>
        public WebAppHostView(Context context) : base(context.ApplicationContext)
        {
            _context = context;
            LayoutInflater = (context as Activity)?.LayoutInflater;

            Initialize();
        }

        /// <summary>
        /// CookieManager is a process-wide singleton, so accepting cookies here applies to every
        /// WebView; third-party cookies are enabled for this view only. Multiple-window support
        /// makes window.open and target=_blank reach the chrome client's OnCreateWindow.
        /// </summary>
        private void Initialize()
        {
            CookieManager.Instance.SetAcceptCookie(true);
            CookieManager.Instance.SetAcceptThirdPartyCookies(this, true);

            _content = new HtmlFrameContent(this);
            _webViewClient = new WebAppHostWebViewClient();
            SetWebViewClient(_webViewClient);

            _webChromeClient = new WebAppHostWebChromeClient(_context);
            SetWebChromeClient(_webChromeClient);

            Settings.JavaScriptEnabled = true;
            Settings.DomStorageEnabled = true;
            Settings.DatabaseEnabled = true;
            Settings.SetSupportMultipleWindows(true);
            // SafeBrowsingEnabled exists only from API 26, hence the version check.
            if ((int) Build.VERSION.SdkInt >= 26)
            {
                Settings.SafeBrowsingEnabled = false;
            }
        }

        /// <summary>
        /// Binding order matters: Notifiers and the lazy-initialization values are bound before
        /// WebAppApi, whose setter uses them. Content is attached only after Apply, because
        /// UpdateContentObject needs BindingContext's DataContext.
        /// </summary>
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var bindingSet = this.CreateBindingSet<WebAppHostView, IWebAppHostViewModel>();
            bindingSet.Bind(_webViewClient).For(view => view.Notifiers).To(vm => vm.Notifiers).OneTime();
            bindingSet.Bind(this).For(view => view.WebBackgroundColor).To(vm => vm.BackgroundColor).OneWay();
            bindingSet.Bind(this).For(view => view.LazyApiInitializationAvailable).To(vm => vm.LazyApiInitializationAvailable).OneTime();
            bindingSet.Bind(this).For(view => view.LazyApiInitializerObjectName).To(vm => vm.LazyApiInitializerObjectName).OneTime();
            bindingSet.Bind(this).For(view => view.WebAppApi).To(vm => vm.WebAppApi).OneTime();
            // RequestHeaders and Cookies stay unbound: this version's web app view models (IWebAppHostViewModel) hand
            // none; the hosting session's proxy adds the backend's headers to the web app's requests.
            bindingSet.Bind(this).For(view => view.WebViewUrl).To(vm => vm.Url);
            // The "Visibility" converter maps the view model's value to an Android ViewStates
            // value.
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
            bindingSet.Bind(this).For(view => view.ContentHidden).To(vm => vm.ContentHidden).OneWay();
            bindingSet.Bind(_webViewClient).For(view => view.Security).To(vm => vm.Security).OneWay();
            bindingSet.Apply();

            UpdateContentObject(_content);
        }

        public void Stop() => StopLoading();

        /// <summary>
        /// Chooses one of three load paths. Custom-scheme URLs enable file access and load a local
        /// file, skipping cookies and headers. Other URLs first get any bound cookies, then load
        /// with headers only when at least one header exists.
        /// </summary>
        public void Reload()
        {
            if (_webViewUrl.StartsWith(CUSTOM_DATA_SCHEME, StringComparison.OrdinalIgnoreCase))
            {
                Settings.AllowFileAccess = true;
                // Replace removes the scheme prefix, leaving a path relative to FilesDir that is
                // appended after a slash.
                LoadUrl("file://" + Context.FilesDir.AbsolutePath + "/" + _webViewUrl.Replace(CUSTOM_DATA_SCHEME, string.Empty));
                return;
            }
            if (Cookies != null)
            {
                SetupCookies(_webViewUrl, Cookies);
            }
            if (RequestHeaders != null && RequestHeaders.Any())
            {
                LoadUrl(_webViewUrl, RequestHeaders);
            }
            else
            {
                LoadUrl(WebViewUrl);
            }
        }

        private static void SetupCookies(string url, IDictionary<string, string> cookies)
        {
            var cookieManager = CookieManager.Instance;

            // Remove any cookies that might already be there, safety measure
            cookieManager.RemoveAllCookies(null);

            // Set our cookies
            if (!System.Uri.TryCreate(url, UriKind.Absolute, out System.Uri uri))
            {
                return;
            }
            foreach (var cookie in cookies)
            {
                var cookieValue = cookie.Key + "=" + cookie.Value + "; Domain=" + uri.Host + "; Path=/";
                cookieManager.SetCookie(uri.Host, cookieValue, null);
            }
        }

        /// <summary>
        /// The API object is always registered first. With lazy initialization, only an initializer
        /// object is added, and the page triggers the script through it. Otherwise the script is
        /// evaluated immediately.
        /// </summary>
        private void InitializeApi()
        {
            InjectApiObject();
            if (LazyApiInitializationAvailable)
            {
                InjectApiScriptInitializer();
            }
            else
            {
                InjectApiScript();
            }
        }

        private void InjectApiScriptInitializer()
        {
            // InjectApiScript is handed to the initializer object as its callback.
            var apiScriptInitializer = new WebAppApiScriptInitializerWebObject(InjectApiScript);
            RegisterWebObject(apiScriptInitializer, LazyApiInitializerObjectName);
        }

        private void InjectApiObject()
        {
            var apiWebObject = new WebAppApiWebObject(WebAppApi);
            RegisterWebObject(apiWebObject, WebAppApi.ApiObjectName);
        }

        private void InjectApiScript()
        {
            // JavaScript interface methods run off the UI thread, while EvaluateJavascript must
            // run on it, so the script is posted to the main looper whether called directly or
            // through the initializer object.
            var handler = new Handler(Looper.MainLooper);
            handler.Post(() =>
            {
                EvaluateJavascript(WebAppApi.ApiScriptSource, null);
            });
        }

        /// <summary>
        /// The name is recorded before the interface is added so the interface can be found and
        /// removed later by UnregisterWebObjects.
        /// </summary>
        private void RegisterWebObject(Object webObject, string webObjectName)
        {
            _webObjectNames.Add(webObjectName);
            AddJavascriptInterface(webObject, webObjectName);
        }

        /// <summary>
        /// Clearing the list afterwards keeps a later Unload from removing the same names again.
        /// </summary>
        private void UnregisterWebObjects()
        {
            foreach (var webObjectName in _webObjectNames)
            {
                UnregisterWebObject(webObjectName);
            }
            _webObjectNames.Clear();
        }

        private void UnregisterWebObject(string webObjectName)
        {
            RemoveJavascriptInterface(webObjectName);
        }

        /// <summary>
        /// Does nothing before SetBindings, when DataContext is null. Detaching passes the _content
        /// field rather than the argument, so the view model gets back the object it was attached
        /// with; after Unload that field is null.
        /// </summary>
        private void UpdateContentObject(IHtmlFrameContent content)
        {
            var viewModel = BindingContext?.DataContext as IWebAppHostViewModel;
            if (viewModel != null)
            {
                // This view's content is attached to the view model, and detached again (null) when the view goes.
                if (content != null)
                {
                    viewModel.AttachContentCommand.Execute(content);
                }
                else
                {
                    viewModel.DetachContentCommand.Execute(_content);
                }
            }
        }

        /// <summary>
        /// Fill gravity stretches the color drawable across the whole view, covering the page while
        /// it keeps running underneath.
        /// </summary>
        private void UpdateContentVisibility()
        {
            if (_contentHidden)
            {
                Foreground = new ColorDrawable(WebBackgroundColor.ToAndroidColor());
                SetForegroundGravity(global::Android.Views.GravityFlags.Fill);
            }
            else
            {
                Foreground = null;
            }
        }

        /// <summary>
        /// Re-attaches the content when a reused view returns to a window; after Unload, _content
        /// is null and nothing is attached.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (_content != null)
            {
                UpdateContentObject(_content);
            }
        }

        /// <summary>
        /// Content is detached on every window detach; the page, clients and JavaScript interfaces
        /// are torn down only when reuse is off.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            UpdateContentObject(null);

            if (!_reusingEnabled)
            {
                Unload();
            }
        }

        public void EnableReusing()
        {
            _reusingEnabled = true;
        }

        /// <summary>
        /// Order matters: interfaces are removed and content detached while still known, and each
        /// client is removed from the WebView before it is disposed so no callback reaches a
        /// disposed client. Loading about:blank then drops the current page. Afterwards Notifiers
        /// is null and the view has no custom clients.
        /// </summary>
        public void Unload()
        {
            UnregisterWebObjects();

            UpdateContentObject(null);
            _content = null;

            SetWebViewClient(null);
            _webViewClient?.Dispose();
            _webViewClient = null;

            SetWebChromeClient(null);
            _webChromeClient?.Dispose();
            _webChromeClient = null;

            LoadUrl("about:blank");
        }

        /// <summary>
        /// Only drops the content reference; clients and interfaces are released in Unload.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _content = null;
            }
            base.Dispose(disposing);
        }

        private class WebAppHostWebViewClient : WebViewClient
        {
            /// <summary>
            /// These flags pair notifications: two OnPageStarted calls (for example through a
            /// redirect) followed by one OnPageFinished raise one started and one finished
            /// notification of each kind.
            /// </summary>
            private bool _progressStarted;
            private bool _pageStarted;

            public IWebViewSecurity Security { get; set; }
            public WebViewNotifiers Notifiers { get; set; }

            public override void OnPageStarted(WebView view, string url, global::Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                if (!_progressStarted)
                {
                    Notifiers?.ProgressStartedCommand.Execute(null);
                    _progressStarted = true;
                }
                if (!_pageStarted)
                {
                    Notifiers?.PageStartedCommand.Execute(null);
                    _pageStarted = true;
                }
            }

            /// <summary>
            /// A finish with no matching start raises nothing, since both flags are still false.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                if (_pageStarted)
                {
                    Notifiers?.PageFinishedCommand.Execute(null);
                    _pageStarted = false;
                }
                if (_progressStarted)
                {
                    Notifiers?.ProgressFinishedCommand.Execute(null);
                    _progressStarted = false;
                }
            }

            /// <summary>
            /// The handler is cancelled after the manager returns, on every SSL error.
            /// </summary>
            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                PlatformWebViewSecurityManager.HandleSslError(view as IWebFrameView, Security, handler, error);
                handler.Cancel();
            }

            public override void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
            {
                PlatformWebViewSecurityManager.HandleAuthRequest(Security, handler, host);
            }

            public override void OnReceivedClientCertRequest(WebView view, ClientCertRequest request)
            {
                PlatformWebViewSecurityManager.HandleClientCertificateRequest(Security, request);
            }

            /// <summary>
            /// mailto and tel links open the mail or dialer activity and return true so the WebView
            /// does not load them. Any exception, such as a null scheme or a failed StartActivity,
            /// returns false and lets the WebView load the URL; other schemes go to the base
            /// behavior.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                try
                {
                    if (request.Url.Scheme.Equals("mailto", StringComparison.OrdinalIgnoreCase))
                    {
                        var mailtoUri = request.Url;
                        var intent = new Intent(Intent.ActionSendto, mailtoUri);
                        AppActivity.Instance.StartActivity(intent);
                        return true;
                    }
                    else if (request.Url.Scheme.Equals("tel", StringComparison.OrdinalIgnoreCase))
                    {
                        var telUrl = request.Url;
                        var intent = new Intent(Intent.ActionDial, telUrl);
                        AppActivity.Instance.StartActivity(intent);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }

                return base.ShouldOverrideUrlLoading(view, request);
            }

            /// <summary>
            /// Dropping the bound references keeps the disposed client from holding the view
            /// model's objects.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Notifiers = null;
                    Security = null;
                }
                base.Dispose(disposing);
            }
        }

        private class WebAppHostWebChromeClient : WebChromeClient
        {
            private readonly Context _context;
            private View _customView;
            private ICustomViewCallback _customViewCallback;
            /// <summary>
            /// The decor view's flags from before full screen, restored by HideCustomView.
            /// </summary>
            private StatusBarVisibility _systemUiVisibility;
            /// <summary>
            /// Static, so a camera grant for an origin lasts for the whole process and covers every
            /// instance; the key is the full origin string.
            /// </summary>
            private static readonly HashSet<string> AcceptedResourceRequestHosts = new HashSet<string>();

            public WebAppHostWebChromeClient(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// Shows video full screen by adding the custom view to the current activity's decor
            /// view with immersive flags. If a custom view is already showing, that one is hidden
            /// and the new one is not shown. Without a decor view group, nothing is shown.
            /// </summary>
            public override void OnShowCustomView(View view, ICustomViewCallback callback)
            {
                base.OnShowCustomView(view, callback);

                if (!(CrossCurrentActivity.Current.Activity.Window?.DecorView is ViewGroup contentView))
                {
                    return;
                }

                if (_customView != null)
                {
                    HideCustomView();
                    return;
                }

                _customView = view;
                _customViewCallback = callback;
                _systemUiVisibility = contentView.SystemUiVisibility;

                contentView.AddView(_customView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                contentView.SystemUiVisibility = (StatusBarVisibility) (SystemUiFlags.HideNavigation
                                                                        | SystemUiFlags.Fullscreen
                                                                        | SystemUiFlags.LayoutStable
                                                                        | SystemUiFlags.LayoutHideNavigation
                                                                        | SystemUiFlags.LayoutFullscreen
                                                                        | SystemUiFlags.ImmersiveSticky);
            }

            public override void OnHideCustomView()
            {
                HideCustomView();

                base.OnHideCustomView();
            }

            /// <summary>
            /// Removes the view only if it still has a ViewGroup parent, tells WebView it is
            /// hidden, and clears the fields so the next show starts fresh.
            /// </summary>
            private void HideCustomView()
            {
                if (_customView == null)
                {
                    return;
                }

                if (_customView.Parent is ViewGroup contentView)
                {
                    contentView.RemoveView(_customView);
                    contentView.SystemUiVisibility = _systemUiVisibility;
                }

                _customViewCallback?.OnCustomViewHidden();
                _customViewCallback = null;
                _customView = null;
            }

            /// <summary>
            /// Supplies a throwaway WebView through the transport. Its client catches the popup's
            /// first navigation, opens that URL with ACTION_VIEW in an external app and disposes
            /// the popup. Returning false means no window was created.
            /// </summary>
            public override bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg)
            {
                try
                {
                    if (!(resultMsg.Obj is WebView.WebViewTransport transport))
                    {
                        return false;
                    }
                    var popupWebView = new WebView(AppActivity.Instance);
                    popupWebView.SetWebViewClient(new CustomUrlLoadingWebViewClient(url =>
                    {
                        try
                        {
                            AppActivity.Instance.StartActivity(new Intent(Intent.ActionView, url));
                            // Disposal happens only after StartActivity succeeds; if it throws,
                            // the popup is left undisposed.
                            popupWebView.Dispose();
                            popupWebView = null;
                        }
                        catch
                        {
                            // NOP
                        }
                    }));
                    transport.WebView = popupWebView;
                    resultMsg.SendToTarget();
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Returns true at once to claim the chooser; the callback is answered later from the
            /// async task, and fileChooserParams is ignored, so it always picks one file of any
            /// type.
            /// </summary>
            public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
            {
                HandleFileChooserAsync(filePathCallback).Forget();
                return true;
            }

            private async Task HandleFileChooserAsync(IValueCallback filePathCallback)
            {
                var uri = await PickFileAsync();
                filePathCallback.OnReceiveValue(uri == null ? null : new Uri[] {uri});
            }

            /// <summary>
            /// Returns null if storage permission is refused or the chooser gives no result;
            /// otherwise opens an ACTION_GET_CONTENT chooser for a single openable file.
            /// </summary>
            private async Task<Uri> PickFileAsync()
            {
                var status = CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                if (await status != PermissionStatus.Granted)
                {
                    return null;
                }

                var intent = new Intent(Intent.ActionGetContent);
                intent.SetType("*/*");
                intent.AddCategory(Intent.CategoryOpenable);
                intent.PutExtra(Intent.ExtraAllowMultiple, false);

                var chooserIntent = Intent.CreateChooser(intent, String.DialogOverflowMenuTitle);
                var result = await AppActivity.Instance.StartActivityForResultAsync(chooserIntent);

                if (result == null)
                {
                    return null;
                }
                // With no ClipData, Data is used; with ClipData holding items, the first item's
                // Uri wins; an empty ClipData yields null.
                return result.ClipData == null ? result.Data : result.ClipData.ItemCount > 0 ? result.ClipData.GetItemAt(0)?.Uri : null;
            }

            public override void OnPermissionRequest(PermissionRequest request)
            {
                HandlePermissionRequestAsync(request).Forget();
            }

            /// <summary>
            /// Only video-capture requests with a known origin are handled here; all others go to
            /// the base implementation. A known origin is granted at once; otherwise the app's
            /// camera permission is needed before the user is asked in a dialog.
            /// </summary>
            private async Task HandlePermissionRequestAsync(PermissionRequest request)
            {
                var requestedResources = request?.GetResources() ?? Array.Empty<string>();
                if (request?.Origin == null || requestedResources.Contains(PermissionRequest.ResourceVideoCapture) == false)
                {
                    base.OnPermissionRequest(request);
                    return;
                }

                var requestingHost = request.Origin.ToString();
                if (AcceptedResourceRequestHosts.Contains(requestingHost))
                {
                    // Grants only video capture, even if the page also asked for other resources.
                    request.Grant(new[] { PermissionRequest.ResourceVideoCapture });
                    return;
                }

                if (!await RequestCameraPermissionsAsync())
                {
                    request.Deny();
                    return;
                }

                // Builds and shows the dialog on the main thread, whatever thread the awaits
                // resumed on.
                MainThreadDispatcher.InvokeStatic(() =>
                {
                    new AlertDialog.Builder(_context)
                        .SetTitle(String.WebAppCameraPermissionRequestTitle)
                        .SetMessage(String.WebAppCameraPermissionRequestMessage)
                        .SetPositiveButton(String.DialogYesButtonText, (sender, eventArgs) =>
                        {
                            // The origin is remembered only on Yes, so a No leads to the question
                            // again next time.
                            AcceptedResourceRequestHosts.Add(requestingHost);
                            request.Grant(new[] { PermissionRequest.ResourceVideoCapture });
                        })
                        .SetNegativeButton(String.DialogNoButtonText, (sender, eventArgs) =>
                        {
                            request.Deny();
                        })
                        .Create()
                        .Show();
                });
            }

            private async Task<bool> RequestCameraPermissionsAsync()
            {
                var cameraPermissionStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                return cameraPermissionStatus == PermissionStatus.Granted;
            }

            /// <summary>
            /// Returns true for every navigation, so the popup WebView never loads a page itself
            /// and each URL goes to the load action.
            /// </summary>
            private class CustomUrlLoadingWebViewClient : WebViewClient
            {
                private readonly Action<Uri> _loadAction;

                public CustomUrlLoadingWebViewClient(Action<Uri> loadAction)
                {
                    _loadAction = loadAction;
                }

                public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
                {
                    _loadAction?.Invoke(request.Url);
                    return true;
                }
            }
        }
    }
}

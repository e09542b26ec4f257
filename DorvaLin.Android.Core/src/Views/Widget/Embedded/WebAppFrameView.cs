/*
 * Hosts a web app inside an Android WebView and keeps it in step with a WebAppFrameViewModel
 * through MvvmCross bindings. Each change of the bound URL reloads the page, adding the bound
 * request headers when there are any. Page start and finish events come back from the nested
 * WebViewClient and are passed on to the bound commands. When the API is assigned, its object is
 * exposed to page JavaScript, and its script is injected either after every finished load or
 * lazily when the page calls a separate initializer object. The names of the exposed objects are
 * tracked so that Unload can remove them; Unload runs on detach unless EnableReusing was called
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Http;
using Android.OS;
using Android.Views;
using Android.Webkit;
using VelreRa.Collection;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.WebApp;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;
using DorvaLin.Core.Framework.WebApp.Api;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
    /// <summary>
    /// The attribute links this view to WebAppFrameViewModel; the view also implements the scroll,
    /// filler, reuse and web-frame widget interfaces.
    /// </summary>
    [WidgetViewFor(typeof(WebAppFrameViewModel))]
    public class WebAppFrameView : NestedScrollableWebView, IBindingOwnerWidgetView, IScrollableWidgetView, IFillerWidgetView, IWebFrameView, IReusableWidgetView
    {
        /// <summary>
        /// Forwards page start, page finish and SSL error events back to this view; Unload sets it
        /// to null.
        /// </summary>
        private PageLoadingEventHandlingWebViewClient _webViewClient;
        private IHtmlFrameContent _content;
        private IWebAppSerializedApi _webAppApi;
        private string _webViewUrl;
        private bool _contentHidden;
        private bool _reusingEnabled;

        /// <summary>
        /// Holds every name passed to AddJavascriptInterface, so Unload can remove each one.
        /// </summary>
        private readonly IList<string> _webObjectNames = new List<string>();

        public LayoutInflater LayoutInflater { get; }
        public IMvxBindingContext BindingContext { get; set; }

        public IWebAppSerializedApi WebAppApi
        {
            get => _webAppApi;
            // Exposes the API object at once, then injects the script or registers the
            // initializer, reading the lazy flag and initializer name, so those two must be set
            // before this property.
            set
            {
                _webAppApi = value;
                InitializeApi();
            }
        }

        public string WebViewUrl
        {
            get => _webViewUrl;
            // Every assignment reloads the page, even when the value is unchanged.
            set
            {
                _webViewUrl = value;
                Reload();
            }
        }

        public bool LazyApiInitializationAvailable { get; set; }
        public string LazyApiInitializerObjectName { get; set; }

        public ObservableDictionary<string, string> RequestHeaders { get; set; }

        public string StartUrl => WebViewUrl;

        public ICommand OnLoadingStartedCommand { get; set; }
        public ICommand OnLoadingFinishedCommand { get; set; }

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
        /// The WebView is created on the application context, so LayoutInflater is null unless the
        /// given context is an Activity.
        /// </summary>
        public WebAppFrameView(Context context) : base(context.ApplicationContext)
        {
            LayoutInflater = (context as global::Android.App.Activity)?.LayoutInflater;
            Initialize();
        }

        private void Initialize()
        {
            // Accepts cookies for all WebViews, and third-party cookies for this view only.
            CookieManager.Instance.SetAcceptCookie(true);
            CookieManager.Instance.SetAcceptThirdPartyCookies(this, true);

            _content = new HtmlFrameContent(this);

            _webViewClient = new PageLoadingEventHandlingWebViewClient(this);
            SetWebViewClient(_webViewClient);
            SetWebChromeClient(new WebChromeClient());

            // JavaScript is needed for the injected API script and for the page to reach the
            // exposed objects.
            Settings.JavaScriptEnabled = true;

            SetBackgroundColor(Colors.WebAppDefaultBackground.ToAndroidColor());
        }

        /// <summary>
        /// Creates a binding context over the view model and binds the commands, one-time API
        /// settings, URL, headers, visibility, hiding flag and the client's certificate manager;
        /// the content handle is passed to the view model after the bindings are applied.
        /// </summary>
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<WebAppFrameView, WebAppFrameViewModel>();

            set.Bind(this).For(view => view.OnLoadingStartedCommand).To(vm => vm.OnLoadingStartedCommand );
            set.Bind(this).For(view => view.OnLoadingFinishedCommand).To(vm => vm.OnLoadingFinishedCommand );

            set.Bind(this).For(view => view.LazyApiInitializationAvailable).To(vm => vm.LazyApiInitializationAvailable).OneTime();
            set.Bind(this).For(view => view.LazyApiInitializerObjectName).To(vm => vm.LazyApiInitializerObjectName).OneTime();
            set.Bind(this).For(view => view.WebAppApi).To(vm => vm.WebAppApi).OneTime();

            set.Bind(this).For(view => view.RequestHeaders).To(vm => vm.RequestHeaders ).OneWay();
            set.Bind(this).For(view => view.WebViewUrl).To(vm => vm.Url);
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For(view => view.ContentHidden).To(vm => vm.ContentHidden).OneWay();

            // This binding targets the nested client rather than the view.
            set.Bind(_webViewClient).For(view => view.WebViewCertificateManager).To(vm => vm.WebViewCertificateManager);

            set.Apply();
            UpdateContentObject(_content);
        }

        public void Stop()
        {
            StopLoading();
        }

        public void Reload()
        {
            // A null or empty header dictionary uses the plain overload; otherwise the headers are
            // sent with the request.
            if (RequestHeaders == null
                || !RequestHeaders.Any())
            {
                LoadUrl(WebViewUrl);
                return;
            }

            LoadUrl(_webViewUrl, RequestHeaders);
        }

        public void OnLoadingStarted()
        {
            OnLoadingStartedCommand?.Execute(null);
        }

        /// <summary>
        /// In eager mode the script is evaluated again after every finished page, because each
        /// navigation drops the script evaluated earlier; in lazy mode the page triggers injection
        /// through the initializer object.
        /// </summary>
        public void OnLoadingFinished()
        {
            if (WebAppApi != null && !LazyApiInitializationAvailable)
            {
                InjectApiScript();
            }
            OnLoadingFinishedCommand?.Execute(null);
        }

        /// <summary>
        /// The API object is always registered; the lazy flag only chooses between registering the
        /// initializer and evaluating the script at once.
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
            // The initializer object receives InjectApiScript as its callback, so the page decides
            // when the API script runs.
            RegisterWebObject(new WebAppApiScriptInitializerWebObject(InjectApiScript), LazyApiInitializerObjectName);
        }

        private void InjectApiObject()
        {
            RegisterWebObject(new WebAppApiWebObject(WebAppApi), WebAppApi.ApiObjectName);
        }

        private void InjectApiScript()
        {
            // WebView calls must run on the UI thread, so evaluation is posted to the main looper
            // whatever thread calls this; the result callback is null.
            new Handler(Looper.MainLooper).Post(() => EvaluateJavascript(WebAppApi.ApiScriptSource, null));
        }

        private void RegisterWebObject(Object webObject, string webObjectName)
        {
            // The name is recorded before the interface is added, so UnregisterWebObjects can
            // remove it later.
            _webObjectNames.Add(webObjectName);
            AddJavascriptInterface(webObject, webObjectName);
        }

        private void UnregisterWebObjects()
        {
            foreach (var name in _webObjectNames)
            {
                UnregisterWebObject(name);
            }
            // Clearing the list makes a second Unload remove nothing more.
            _webObjectNames.Clear();
        }

        private void UnregisterWebObject(string webObjectName)
        {
            RemoveJavascriptInterface(webObjectName);
        }

        private void UpdateContentObject(IHtmlFrameContent content)
        {
            // Does nothing until SetBindings has set a binding context whose data context is a
            // WebAppFrameViewModel.
            if (BindingContext?.DataContext is WebAppFrameViewModel dataContext)
            {
                dataContext.Content = content;
            }
        }

        private void UpdateContentVisibility()
        {
            if (_contentHidden)
            {
                // frame content hiding indirectly by using android webview foreground image - it is hiding web content
                Foreground = new ColorDrawable(Colors.WebAppDefaultBackground.ToAndroidColor());
                SetForegroundGravity(GravityFlags.Fill);
            }
            else
            {
                // Removing the foreground shows the page content again.
                Foreground = null;
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // After Unload the content is null, so reattaching does not give the handle back to
            // the view model.
            if (_content != null)
            {
                UpdateContentObject(_content);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // The view model loses the content handle on every detach, even when the view is kept
            // for reuse.
            UpdateContentObject(null);
            if (!_reusingEnabled)
            {
                Unload();
            }
        }

        /// <summary>
        /// Once set, the flag is never cleared, so this view is never unloaded on detach again.
        /// </summary>
        public void EnableReusing()
        {
            _reusingEnabled = true;
        }

        /// <summary>
        /// Removes the exposed objects, clears the content from the view model, detaches and
        /// disposes the client, then loads about:blank to drop the current page.
        /// </summary>
        public void Unload()
        {
            UnregisterWebObjects();
            _content = null;
            UpdateContentObject(null);

            SetWebViewClient(null);
            SetWebChromeClient(null);
            _webViewClient?.Dispose();
            _webViewClient = null;
            LoadUrl("about:blank");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _content = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reports page lifecycle events to the owning frame view and hands SSL errors to the
        /// certificate manager.
        /// </summary>
        private class PageLoadingEventHandlingWebViewClient : WebViewClient
        {
            private IWebFrameView _webFrameView;

            public IWebViewCertificateManager WebViewCertificateManager { get; set; }

            public PageLoadingEventHandlingWebViewClient(IWebFrameView webFrameView)
            {
                _webFrameView = webFrameView;
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                _webFrameView.OnLoadingStarted();
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                _webFrameView.OnLoadingFinished();
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                (WebViewCertificateManager as Platform.WebViewCertificateManager)
                    ?.HandleSslError(_webFrameView, handler, error);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Drops the reference to the frame view so the client holds nothing after
                    // disposal.
                    _webFrameView = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}

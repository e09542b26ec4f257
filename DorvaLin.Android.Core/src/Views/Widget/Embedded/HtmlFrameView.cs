/*
 * A WebView widget that loads the URL from its bound view model. A custom WebViewClient handles
 * URL interception, page progress notices and security prompts. Construction sets up cookies, a
 * content object and that client. SetBindings then links the view model to both this view and the
 * client, and hands the content object to the view model. Attaching to a window attaches that
 * content again, and detaching detaches it. Detaching also tears the view down through Unload
 * unless EnableReusing was called first. Subclasses can supply their own client by overriding
 * CreateWebViewClient.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
	/// <summary>
	/// Registers this view as the read-state view for both the plain and the map HTML frame view
	/// models.
	/// </summary>
	[WidgetViewFor(typeof(HtmlFrameViewModel), FormState.Read)]
	[WidgetViewFor(typeof(MapHtmlFrameViewModel), FormState.Read)]
	public class HtmlFrameView : WebView, IBindingOwnerWidgetView, IMvxLayoutInflater, IScrollableWidgetView, IWebFrameView, IReusableWidgetView,
		IConditionalReusableView
	{
		private string _webViewUrl;
		private HtmlFrameWebViewClient _webViewClient;

		/// <summary>
		/// Set only by EnableReusing; once true, OnDetachedFromWindow keeps the page, client and
		/// content instead of unloading them.
		/// </summary>
		private bool _reusingEnabled;

		public bool JavaScriptEnabled
		{
			get => Settings.JavaScriptEnabled;
			set => Settings.JavaScriptEnabled = value;
		}

		protected IHtmlFrameContent Content { get; private set; }

		public string WebViewUrl
		{
			get => _webViewUrl;
			set
			{
				// Every assignment starts a load, including one made by the Url binding; Reload
				// loads the stored value again.
				_webViewUrl = value;
				LoadUrl(value);
			}
		}

		public string StartUrl => WebViewUrl;

		/// <summary>
		/// Null after Unload, because the client is released there.
		/// </summary>
		public WebViewNotifiers Notifiers => _webViewClient?.Notifiers;
		public LayoutInflater LayoutInflater { get; }

		public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// Must run while the client from Initialize still exists, because the interceptor,
		/// notifiers and security bindings target it directly. Notifiers is bound only once, and
		/// Visibility goes through the "Visibility" converter. The final UpdateContentObject call
		/// hands the content to the view model once a data context exists. The view may already
		/// have been attached to its window before any binding.
		/// </summary>
		public virtual void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			var set = this.CreateBindingSet<HtmlFrameView, IHtmlFrameViewModel>();
			set.Bind(_webViewClient).For(view => view.UrlInterceptor).To(vm => vm.UrlInterceptor);
			set.Bind(_webViewClient).For(view => view.Notifiers).To(vm => vm.Notifiers).OneTime();
			set.Bind(this).For(v => v.JavaScriptEnabled).To(vm => vm.JavaScriptEnabled);
			set.Bind(this).For(v => v.WebViewUrl).To(vm => vm.Url);
			set.Bind(_webViewClient).For(view => view.Security).To(vm => vm.Security).OneWay();
			set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
			set.Apply();
			UpdateContentObject(Content);
		}

		/// <summary>
		/// Built on the application context rather than the one passed in; a subclass that needs
		/// the original context, as for dialogs, must keep it itself.
		/// </summary>
		public HtmlFrameView(Context context) : base(context.ApplicationContext)
		{
			Initialize();
		}

		private void Initialize()
		{
			CookieManager.Instance.SetAcceptCookie(true);
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				CookieManager.Instance.SetAcceptThirdPartyCookies(this, true);
			}

			Content = new HtmlFrameContent(this);
			// CreateWebViewClient is virtual and is called here, inside the base constructor. An
			// override therefore runs before the subclass constructor body has assigned its own
			// fields.
			_webViewClient = CreateWebViewClient(Content);
			SetWebViewClient(_webViewClient);
			SetWebChromeClient(new WebChromeClient());
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				// On Android O and later, Safe Browsing checks are turned off for this view.
				Settings.SafeBrowsingEnabled = false;
			}
		}

		protected virtual HtmlFrameWebViewClient CreateWebViewClient(IHtmlFrameContent content)
		{
			return new HtmlFrameWebViewClient(content);
		}

		public void Stop()
		{
			StopLoading();
		}
		
		public void Reload()
		{
			// Reloads by loading the stored URL again rather than through WebView's own reload.
			LoadUrl(WebViewUrl);
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Content is null after Unload or Dispose, so an unloaded view is not handed back to
			// the view model.
			if (Content != null)
			{
				UpdateContentObject(Content);
			}
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// The view model is told to drop this content on every detach, even when reuse keeps
			// the page alive.
			UpdateContentObject(null);
			if (!_reusingEnabled)
			{
				Unload();
			}
		}

		private void UpdateContentObject(IHtmlFrameContent content)
		{
			// Does nothing until SetBindings has set a data context of this view model type. A
			// non-null argument is attached; null detaches the current Content, so null must be
			// passed while Content is still set.
			var vm = BindingContext?.DataContext as IHtmlFrameViewModel;
			if (vm != null)
			{
				// The view model holds the contents attached to it: this view's content is attached, and
				// detached again (null) when the view goes.
				if (content != null)
				{
					vm.AttachContentCommand.Execute(content);
				}
				else
				{
					vm.DetachContentCommand.Execute(Content);
				}
			}
		}

		public void EnableReusing()
		{
			_reusingEnabled = true;
		}

		public void Unload()
		{
			// Order matters here. The view model is detached first because that call reads
			// Content, which the next line clears. The client is then unhooked from the WebView
			// before it is disposed, and about:blank replaces the page.
			UpdateContentObject(null);
			Content = null;
			SetWebViewClient(null);
			_webViewClient?.Dispose();
			_webViewClient = null;
			SetWebChromeClient(null);
			LoadUrl("about:blank");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Content = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Routes WebView callbacks to the bound interceptor, notifiers and security object, which
		/// stay null until SetBindings applies.
		/// </summary>
		protected class HtmlFrameWebViewClient : WebViewClient
		{
			protected IHtmlFrameContent Content;
			public WebViewUrlInterceptor UrlInterceptor { get; set; }
			public WebViewNotifiers Notifiers { get; set; }
			public IWebViewSecurity Security { get; set; }

			public HtmlFrameWebViewClient(IHtmlFrameContent content)
			{
				Content = content;
			}

			/// <summary>
			/// Both overloads, the older string form and the request form, lead to the private
			/// ShouldOverrideUrlLoading, so the interceptor sees one absolute URI either way.
			/// </summary>
			[Obsolete("deprecated")]
			public override bool ShouldOverrideUrlLoading(WebView view, string url)
			{
				return ShouldOverrideUrlLoading(url);
			}

			public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
			{
				return ShouldOverrideUrlLoading(request.Url?.ToString());
			}

			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				base.OnPageStarted(view, url, favicon);
				// Progress starts before the page-started notice; on finish the order is mirrored,
				// page finished first and progress finished last.
				Notifiers?.ProgressStartedCommand.Execute(null);
				Notifiers?.PageStartedCommand.Execute(null);
			}

			public override void OnPageFinished(WebView view, string url)
			{
				base.OnPageFinished(view, url);
				Notifiers?.PageFinishedCommand.Execute(null);
				Notifiers?.ProgressFinishedCommand.Execute(null);
			}

			public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
			{
				// The security manager handles the error first, given the view and the bound
				// Security, and the load is then cancelled here in every case.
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

			private bool ShouldOverrideUrlLoading(string url)
			{
				// Returning false lets the WebView load the URL itself. This happens when no
				// interceptor is bound or the string is not an absolute URI, such as the relative
				// "page2.html" or null. Otherwise the interceptor decides, and true means the
				// WebView does not load it.
				if (UrlInterceptor == null || 
				    !Uri.TryCreate(url, UriKind.Absolute, out Uri targetUrl))
				{
					return false;
				}
				return UrlInterceptor(targetUrl);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					Content = null;
					UrlInterceptor = null;
					Notifiers = null;
				}
				base.Dispose(disposing);
			}
		}
	}
}

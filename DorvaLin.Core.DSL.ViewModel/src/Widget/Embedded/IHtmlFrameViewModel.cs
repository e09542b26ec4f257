using System;
using System.ComponentModel;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Web;
using DorvaLin.Core.Framework.Common.Executable;
using LorleRix.DomainEntity;
using CastColor = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    /// <summary>
    /// Controls the web view that displays a frame.
    /// </summary>
    public interface IWebFrameView
    {
        /// <summary>
        /// The url that should be displayed on the startup of the application.
        /// </summary>
        string StartUrl { get; }
        void Stop();

        void Reload();

        WebViewNotifiers Notifiers { get; }
    }

    /// <summary>
    /// A script or style that is added to a web view; the token identifies it when it is removed.
    /// </summary>
    public interface IWebUserContent
    {
        WebUserContentToken Token { get; }
        System.Threading.Tasks.Task InjectAsync(IWebViewModel webViewModel);
    }

    // FieldName ... But that is no datafield ... ONLY HTMLFrame
    public interface IHtmlFrameViewModel : IWebViewModel, IWidgetViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// When false, scripts do not run in the frame.
        /// </summary>
        bool JavaScriptEnabled { get; }
        /// <summary>
        /// Decides for each URL whether it is intercepted; see the remarks on
        /// WebViewUrlInterceptor.
        /// </summary>
        WebViewUrlInterceptor UrlInterceptor { get; }
    }

    // FieldName ... But that is no datafield ... ONLY HTMLFrame
    public interface IWebAppHostViewModel : IWebViewModelWithHosting, Framework.WebApp.IWebAppHost, IResizableWidgetViewModel
    {
        /// <summary>
        /// When true, the API object named by LazyApiInitializerObjectName is set up only when the
        /// page needs it.
        /// </summary>
        bool LazyApiInitializationAvailable {get;}
        string LazyApiInitializerObjectName { get; }

        bool LoadingFailed { get; }
        bool FullSize { get; }
        /// <summary>
        /// Settable, so the content can be hidden without unloading the page.
        /// </summary>
        bool ContentHidden { get; set; }
        /// <summary>
        /// The height used when the content does not report its own height.
        /// </summary>
        Framework.Common.Geometry.CrossDimensionRequest FallbackHeight { get; set; }
        Base.Resource.Color BackgroundColor { get; }
        /// <summary>
        /// Allows the web content to be inspected with development tools.
        /// </summary>
        bool WebContentInspectionEnabled { get; }
    }

    /// <summary>
    /// Equality: Equatable on reference
    /// Null: not nullable
    /// 
    /// </summary>
    // FieldName ... But that is no datafield ... ONLY Webapp
    public interface IWebViewModel : IWidgetViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Read UrlValid before this value is used.
        /// </summary>
        string Url { get; }
        bool UrlValid { get; }
        IHtmlFrameContent Content { get; }

        /// <summary>
        /// This tells the frame that the content has been attached to the Frme, we pass also the frame. 
        ///  - this might lead to Memory leaks
        /// </summary>
        ICommand<IHtmlFrameContent> AttachContentCommand { get; }
        /// <summary>
        /// Counterpart of AttachContentCommand; run it so that the frame stops referring to the
        /// content.
        /// </summary>
        ICommand<IHtmlFrameContent> DetachContentCommand { get; }

        WebViewNotifiers Notifiers { get; }
        Framework.Common.Web.Security.IWebViewSecurity Security { get; }

        /// <summary>
        /// WWW App Test and before sync implementation
        /// script that can be injected into a webview to manipulate in
        /// the client side content.
        /// </summary>
        WebUserContentToken RegisterUserScript(string script);

        /// <summary>
        /// WWW App Test and before sync implementation
        /// CSS style sheets can be used to modify the client side CSS
        /// </summary>
        WebUserContentToken RegisterUserStyle(string style);

        /// <summary>
        /// Returns the token needed to unregister the content again.
        /// </summary>
        WebUserContentToken RegisterUserContent(IWebUserContent userContent);


        /// <summary>
        /// Removes user content that was registered with the given token.
        /// </summary>
        void UnregisterUserContent(WebUserContentToken userContentToken);
    }

    /// <summary>
    /// A web view that runs inside a web app hosting session.
    /// </summary>
    public interface IWebViewModelWithHosting: IWebViewModel
    {
        /// <summary>
        /// represents the current web app session
        /// </summary>
        Framework.Common.Web.Hosting.IWebHostingSession HostingSession { get; }
    }

    /// <remarks>
    /// Never catch an exception created by this delegate!
    /// </remarks>
    public delegate bool WebViewUrlInterceptor(Uri uri);
}

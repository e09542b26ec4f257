/*
 * Base view model for a widget that shows a web app inside a web view. Initialize sets the product
 * key, creates the serialized API and sets a starting size request. InitializeContentAsync turns
 * the subclass's startup URL into the address to load: nothing, an external absolute URL, an error
 * page when offline, or a relative URL served through a lazily created hosting session that the
 * subclass's content attaches to. Size requests come from the definition's height or fallbacks,
 * and FullSize is recomputed whenever the request changes. OnUnload releases the app context and
 * both sessions, then raises Unloaded.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp;
using DorvaLin.Core.Framework.WebApp.Activation;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Content;
using DorvaLin.Core.Framework.WebApp.State;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Web;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;

// ReSharper disable once CheckNamespace

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    /// <summary>
    /// Subclasses supply InAppId, State, the startup URL and the content, and may override the
    /// Definition* values, SetUrl and the background colour.
    /// </summary>
    public abstract class WebAppHostViewModelBase<TWebAppDefinition> : WebViewModelBase<TWebAppDefinition>, IWebAppHostViewModel
        where TWebAppDefinition : Model.Widget.Definition.IBaseWidgetDefinition
    {
        private readonly IBackendSession _backendSession;
        private readonly IWebAppApiFactory _webAppApiFactory;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IWebAppContextFactory _webAppContextFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly IApplicationStates _applicationStates;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private bool _contentHidden;
        private bool _loadingFailed;
        /// <summary>
        /// Created at most once, by InitializeHostingSessionAsync, and disposed and cleared in
        /// OnUnload.
        /// </summary>
        private IWebHostingSession _hostingSession;
        /// <summary>
        /// Result of attaching the content to HostingSession; OnUnload disposes it before the
        /// hosting session it was attached to.
        /// </summary>
        private IWebAppContentHostingSession _contentHostingSession;
        private CrossSizeRequest _requestedSize;
        /// <summary>
        /// Created on first read of Context and cached; OnUnload calls Unload on it but does not
        /// clear it.
        /// </summary>
        private IWebAppContext _webAppContext;

        [PublicAPI]
        public string ParentUrl => CreateParentUrl();

        public IWebAppSerializedApi WebAppApi { get; private set; }


        public bool LazyApiInitializationAvailable => _serverFeatureSet.WebAppLazyApiAccess.IsAvailable;

        [PublicAPI]
        public string ProductKey { get; private set; }

        public bool ContentHidden
        {
            get { return _contentHidden; }
            set
            {
                // Notifies only on an actual change, unlike LoadingFailed, which notifies on every
                // assignment.
                var propertyChanged = _contentHidden != value;
                _contentHidden = value;
                if (propertyChanged) OnPropertyChanged(nameof(ContentHidden));
            }
        }

        public virtual bool LoadingFailed
        {
            get { return _loadingFailed; }
            private set
            {
                // Raises PropertyChanged even when the value is unchanged.
                _loadingFailed = value;
                OnPropertyChanged(nameof(LoadingFailed));
            }
        }

        public bool WebContentInspectionEnabled => _applicationStates.WebContentInspectionEnabled.Value;

        public string LazyApiInitializerObjectName { get; } = "SD_DIRECT";

        protected WebAppHostViewModelBase(
            IBackendSession backendSession,
            IWebViewSecurityProvider webViewSecurityProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            IWebAppApiFactory webAppApiFactory,
            IInAppDefinitionRepository inAppDefinitionRepository,
            IServerFeatureSet serverFeatureSet,
            IDeviceInfoProvider deviceInfoProvider,
            IWebAppContextFactory webAppContextFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            IApplicationStates applicationStates
        ) : base(webViewSecurityProvider, mainThreadDispatcher)
        {
            _backendSession = backendSession;
            _webAppApiFactory = webAppApiFactory;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _deviceInfoProvider = deviceInfoProvider;
            _webAppContextFactory = webAppContextFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _applicationStates = applicationStates;
        }

        /// <summary>
        /// Order matters: the base setup runs first, then the product key and API, and finally the
        /// size request, whose setter also recomputes FullSize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeProductKey();
            InitializeApi();

            ResetRequestedSize();
        }

        private void InitializeProductKey()
        {
            // initialize product key (and check if item exists)
            ProductKey = DefinitionProductKey;
            // The in-app definition is consulted only when the definition gives no key and the
            // owner form has an InAppId; if no definition is found, the exception is swallowed and
            // ProductKey keeps the definition's null or empty value.
            if (string.IsNullOrEmpty(ProductKey))
            {
                if (!string.IsNullOrEmpty(OwnerForm?.InAppId))
                {
                    try
                    {
                        var inAppDefinition = _inAppDefinitionRepository[OwnerForm?.InAppId];
                        ProductKey = inAppDefinition.ProductKey;
                    }
                    catch (DefinitionNotFoundException)
                    {
                    }
                }
            }
        }

        private void InitializeApi()
        {
            WebAppApi = _webAppApiFactory.CreateSerializedApi(OwnerForm, this);
        }

        /// <summary>
        /// These Definition* members default to null or false so a subclass can expose only the
        /// values its definition has.
        /// </summary>
        protected virtual string DefinitionProductKey => null;

        // ReSharper disable once UnusedMember.Local
        protected virtual string DefinitionWidth => null;

        // ReSharper disable once UnusedMember.Local
        protected virtual string DefinitionHeight => null;

        /// <summary>
        /// Read by GetCapabilities to decide whether the Rest flag is set.
        /// </summary>
        protected virtual bool DefinitionRestEnabled => false;

        public abstract string InAppId { get; }

        public abstract IWebAppState State { get; }

        public IWebHostingSession HostingSession
        {
            get { return _hostingSession; }
            private set
            {
                _hostingSession = value;
                OnPropertyChanged(nameof(HostingSession));
            }
        }

        /// <summary>
        /// Only content-backed URLs go through the hosting session and are passed to SetUrl as
        /// hosted; all other results are passed as they are.
        /// </summary>
        protected override async Task InitializeContentAsync(IContext context)
        {
            (var url, var content) = await CreateStartupParametersAsync(context);
            if (content != null)
            {
                var hostedUrl = await CreateStartupUrlFromContentAsync(content, url);
                SetUrl(hostedUrl, true);
            }
            else
            {
                SetUrl(url, false);
            }
        }

        /// <summary>
        /// Returns one of four outcomes: an empty URL when the subclass gives none, an error page
        /// when an absolute URL is requested while offline, the absolute URL itself, or a relative
        /// URL paired with content (an empty URL if GetContent returns null).
        /// </summary>
        private async Task<(string url, IWebAppContent content)> CreateStartupParametersAsync(IContext context)
        {
            var startupRelativeUrl = await CreateDefinitionStartupUrlAsync(context);
            if (string.IsNullOrEmpty(startupRelativeUrl))
            {
                return (string.Empty, null);
            }
            if (IsAbsoluteUrl(startupRelativeUrl))
            {

                // absolut url (external)
                if (_deviceInfoProvider.NetworkConnectionAvailable == false)
                {
                    // This also sets LoadingFailed and collapses the height; the URL may be null
                    // if no hosting session can be created.
                    var errorPageUrl = await CreateLoadingErrorPageUrlAsync();
                    return (errorPageUrl, null);
                }
                return (startupRelativeUrl, null);
            }
            var content = GetContent();
            return content != null
                ? (startupRelativeUrl, content)
                : (string.Empty, null);
        }

        private async Task<string> CreateStartupUrlFromContentAsync(IWebAppContent content, string startupRelativeUrl)
        {
            // If the factory returns no session, the result is an empty URL and the content is
            // never attached.
            await InitializeHostingSessionAsync();
            if (HostingSession == null)
            {
                return string.Empty;
            }
            // The content is attached before the URL is parsed, so a failed parse below still
            // leaves the attached session to be disposed in OnUnload.
            _contentHostingSession = await content.AttachToHostingSessionAsync(HostingSession);

            // A URL that cannot be parsed as relative yields an empty address rather than an
            // exception.
            if (!Uri.TryCreate(startupRelativeUrl, UriKind.Relative, out Uri startupRelativeUri))
            {
                return string.Empty;
            }
            try
            {
                // Content that is not available when the URI is composed turns into the
                // connection-error page instead of an exception.
                return _contentHostingSession.ComposeUri(startupRelativeUri).ToString();
            }
            catch (WebAppContentUnavailableException)
            {
                return await CreateLoadingErrorPageUrlAsync();
            }
        }

        protected abstract Task<string> CreateDefinitionStartupUrlAsync(IContext context);
        protected abstract IWebAppContent GetContent();

        private async Task InitializeHostingSessionAsync()
        {
            // The session is created only once; Security is replaced in the same step, so it
            // always matches the session in use.
            if (HostingSession == null)
            {
                var session = await _webHostingSessionFactory.CreateSessionAsync();
                if (session != null)
                {
                    HostingSession = session;

                    Security = WebViewSecurityProvider.GetForHostingSession(HostingSession);
                }
            }
        }

        private async Task<string> CreateLoadingErrorPageUrlAsync()
        {
            LoadingFailed = true;
            // Width -1 becomes Unspecified and height 0 becomes Exact(0), so the widget keeps its
            // width and collapses vertically.
            RequestResize(-1, 0);
            // The null-conditional makes the result null when no hosting session exists.
            return (await ComposeMessagePageUrlAsync(Strings.ContentLoadingConnectionError))?.ToString();
        }

        /// <summary>
        /// Without a primary context item this points to the app by its InAppId; otherwise it
        /// points to the item by its lower-cased type name and hexadecimal id.
        /// </summary>
        private string CreateParentUrl()
        {
            if (OwnerForm == null)
            {
                return string.Empty;
            }
            if (!OwnerForm.Context.TryGetPrimary(out IContextItemWithDataObject primaryContextItem))
            {
                return _backendSession.HttpSession.ComposeUri($"/smartdesign/#!app/{OwnerForm.InAppId}").AbsoluteUri;
            }
            // For example, an object type named "Task" gives the path segment "type/task/"
            // followed by the item's hex id.
            string type = ((string)primaryContextItem.ObjectType.Name).ToLowerInvariant();
            string id = primaryContextItem.Gguid.AsHexadecimal;
            return _backendSession.HttpSession.ComposeUri($"/smartdesign/#!type/{type}/{id}").AbsoluteUri;
        }

        private async Task<Uri> ComposeMessagePageUrlAsync(string message)
        {
            await InitializeHostingSessionAsync();
            // Escaping keeps the message inside the query value; for example "a b&c" becomes
            // "a%20b%26c".
            var path = new Uri("/static/pages/message/?message=" + Uri.EscapeDataString(message), UriKind.Relative);
            return HostingSession?.ComposeUri(path);
        }

        /// <summary>
        /// Returns null until a hosting session exists. The path is resolved against the session
        /// root by standard URI rules, so a path starting with "/" replaces the root's path, while
        /// one without it is resolved relative to the root.
        /// </summary>
        public Uri ComposeHostedUri(string path)
        {
            if (HostingSession == null)
            {
                return null;
            }
            return new Uri(HostingSession.ComposeUri(WebPath.Root), path);
        }
        /// <summary>
        /// Only http and https prefixes, in any letter case, count as absolute; any other string is
        /// treated as relative to the hosted content.
        /// </summary>
        protected bool IsAbsoluteUrl(string url) =>
            url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
            url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The base version ignores the hosted flag; overrides can use it.
        /// </summary>
        protected virtual void SetUrl(string url, bool hosted) => SetUrl(url);

        public void OnWebAppUrlChange(string newUrl)
        {
            OnUrlChange(newUrl);
        }

        // Capabilities representation must be in line with props.js: createCapabilitiesRepresentation
        public WebAppCapabilities Capabilities => GetCapabilities();

        /// <summary>
        /// Starts with no flags set and adds Rest only when the definition enables it.
        /// </summary>
        private WebAppCapabilities GetCapabilities()
        {
            WebAppCapabilities capabilities = 0;
            if(DefinitionRestEnabled)
            {
                capabilities |= WebAppCapabilities.Rest;
            }
            return capabilities;
        }

        // Implementation of IResizableWidgetViewModel
        // -------------------------------------------

        protected override void OnContentSet()
        {
            base.OnContentSet();
            // Setting or clearing content brings the size request back to the definition's height,
            // dropping any size requested by the previous content.
            ResetRequestedSize();
        }

        protected override void OnContentCleared()
        {
            base.OnContentCleared();
            ResetRequestedSize();
        }

        public CrossSizeRequest RequestedSize
        {
            get { return _requestedSize; }
            private set
            {
                // Skipping equal values avoids redundant notifications and FullSize recomputation.
                if (Equals(_requestedSize, value)) return;
                _requestedSize = value;
                OnPropertyChanged(nameof(RequestedSize));

                UpdateFullSize();
            }
        }

        /// <summary>
        /// Starts true, which matches the all-Unspecified request that a root widget gets by
        /// default.
        /// </summary>
        private bool _fullSize = true;

        public bool FullSize
        {
            get { return _fullSize; }
            private set
            {
                if (_fullSize == value) return;
                _fullSize = value;
                OnPropertyChanged(nameof(FullSize));
            }
        }

        public void RequestResize(double width, double height)
        {
            // Negative values select the defaults; for example, RequestResize(-1, 200) gives width
            // Unspecified and height Exact(200).
            RequestedSize = new CrossSizeRequest(
                CreateWidthDimensionRequest(width),
                CreateHeightDimensionRequest(height));
        }
        private CrossDimensionRequest CreateWidthDimensionRequest(double dimensionValue)
        {
            return (dimensionValue >= 0)
                ? CrossDimensionRequest.Exact(dimensionValue)
                : CreateDefaultWidthDimensionRequest();
        }
        private CrossDimensionRequest CreateHeightDimensionRequest(double dimensionValue)
        {
            return (dimensionValue >= 0)
                ? CrossDimensionRequest.Exact(dimensionValue)
                : CreateDefaultHeightDimensionRequest();
        }
        private CrossDimensionRequest CreateDefaultWidthDimensionRequest()
        {
            return CrossDimensionRequest.Unspecified;
        }

        /// <summary>
        /// Read only when a default height is built, so changing it later does not alter the
        /// current RequestedSize.
        /// </summary>
        public CrossDimensionRequest FallbackHeight { get; set; } = CrossDimensionRequest.Exact(150);
        private CrossDimensionRequest CreateDefaultHeightDimensionRequest()
        {
            // Only non-root widgets get the fixed fallback; the form's root widget leaves its
            // height Unspecified so it can fill the form.
            return (OwnerForm?.RootWidget != this)
                ? FallbackHeight
                : CrossDimensionRequest.Unspecified;
        }

        private void ResetRequestedSize()
        {
            // Any definition height that is missing or unparsable, or is a percentage on a
            // non-root widget, falls back to the default height.
            if (!TryParseDefinitionDimension(DefinitionHeight, out CrossDimensionRequest heightDimensionRequest))
            {
                heightDimensionRequest = CreateDefaultHeightDimensionRequest();
            }

            RequestedSize = new CrossSizeRequest(
                CreateDefaultWidthDimensionRequest(),
                heightDimensionRequest);
        }

        private bool TryParseDefinitionDimension(string definitionDimension, out CrossDimensionRequest dimensionRequest)
        {
            dimensionRequest = default(CrossDimensionRequest);

            if (string.IsNullOrEmpty(definitionDimension))
            {
                return false;
            }

            // "px" is tried before "%". For example, "120px" gives Exact(120), "50%" gives
            // Ratio(0.5) on the root widget, and "-5px" or "1.5px" are rejected.
            if (TryParseSuffixedNumber(definitionDimension, "px", out int pixelDimension) && pixelDimension >= 0)
            {
                dimensionRequest = CrossDimensionRequest.Exact(pixelDimension);
                return true;
            }
            if (TryParseSuffixedNumber(definitionDimension, "%", out int percentageDimension) && percentageDimension >= 0)
            {
                // Percentages must only be applied if the widget is the root widget of an app form
                if (OwnerForm?.RootWidget == this)
                {
                    dimensionRequest = CrossDimensionRequest.Ratio(percentageDimension / 100.0);
                    return true;
                }
            }
            return false;
        }

        private bool TryParseSuffixedNumber(string suffixedNumber, string suffix, out int number)
        {
            number = 0;
            // Trimming and case-insensitive matching accept " 80 PX "; the number left before the
            // suffix, "80 ", still parses because int.TryParse allows trailing whitespace by
            // default.
            suffixedNumber = suffixedNumber.Trim();

            if (!suffixedNumber.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // An empty number part, as in "px" alone, fails to parse and returns false.
            return int.TryParse(suffixedNumber.Substring(0, suffixedNumber.Length - suffix.Length), out number);
        }

        private void UpdateFullSize()
        {
            // A dimension counts as full when it is Unspecified or a ratio within 0.001 of 1.0;
            // for example "100%" gives Ratio(1.0) and is full, but Exact(150) is not.
            bool HasFullDimension(CrossDimensionRequest dimensionRequest)
            {
                return dimensionRequest.Mode == CrossDimensionRequestMode.Unspecified
                    || (dimensionRequest.Mode == CrossDimensionRequestMode.Ratio
                    && Math.Abs(dimensionRequest.Value - 1.0) < 0.001);
            }
            // Both dimensions must be full for FullSize to be true.
            FullSize = HasFullDimension(_requestedSize.Width) && HasFullDimension(_requestedSize.Height);
        }
        
        public DorvaLin.Core.Base.Resource.Color BackgroundColor => GetBackgroundColor();

        /// <summary>
        /// Overrides can replace the default web app background colour.
        /// </summary>
        protected virtual Core.Base.Resource.Color GetBackgroundColor() => Colors.WebAppDefaultBackground;

        // Implementation of IWebHostingViewModel
        // -------------------------------------------

        public void ExecuteJavaScript(string javaScriptSource)
        {
            // The script is queued through the scheduled content actions and runs after the frame
            // content has loaded.
            ScheduleContentAction((Action<IHtmlFrameContent>)(
                content => content.ExecuteJavaScript(javaScriptSource, HtmlFrameContentExecutionTime.AfterLoaded)
            ));
        }

        // Implementation of IWebAppHost
        // -----------------------------

        public event WebAppHostActivationChangedEventHandler ActivationChanged;

        [PublicAPI]
        public override void OnHidden()
        {
            // Listeners hear about deactivation before the base handling runs, and about
            // reactivation below only after it has completed.
            ActivationChanged?.Invoke(this, false);
            base.OnHidden();
        }

        [PublicAPI]
        public override void OnShownAgain()
        {
            base.OnShownAgain();
            ActivationChanged?.Invoke(this, true);
        }

        public IWebAppContext Context => GetContext();

        private IWebAppContext GetContext()
        {
            // Created lazily from OwnerForm on first access, so OwnerForm must already be set by
            // then.
            if (_webAppContext == null)
            {
                _webAppContext = _webAppContextFactory.Create(OwnerForm);
            }
            return _webAppContext;
        }

        private void UnloadContext()
        {
            _webAppContext?.Unload();
        }

        public event EventHandler Unloaded;

        // Implementation of IWidgetViewModel
        // -----------------------------

        [PublicAPI]
        public override void OnUnload()
        {
            // Teardown order: unload the app context, dispose the content session before the
            // hosting session it is attached to, clear both (HostingSession notifies listeners),
            // raise Unloaded and only then call the base handler.
            UnloadContext();

            _contentHostingSession?.Dispose();
            _contentHostingSession = null;

            HostingSession?.Dispose();
            HostingSession = null;

            Unloaded?.Invoke(this, EventArgs.Empty);

            base.OnUnload();
        }
    }
}

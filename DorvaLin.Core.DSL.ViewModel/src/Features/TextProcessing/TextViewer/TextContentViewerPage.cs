/*
 * Shows text content inside a hosted web view, under a header that has a close action and the
 * page's progress bar, with an optional information message between them. CreateContent yields the
 * elements lazily. Creating the web view starts an async setup that is not awaited. That setup
 * opens a hosting session, builds a channel bridged to this page, maps the static asset folders
 * and a content route served from the text content folder, and then points the view at index.html.
 * OnUnload bumps a counter that the setup checks after its await, so a session that arrives after
 * unload is disposed rather than kept.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedText;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Data.Text.Content;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.TextViewer
{
    public class TextContentViewerPage : CrossPage, ICrossPageWithControlContent
    {
        readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        readonly IWebHostingSessionFactory _webHostingSessionFactory;
        readonly ICrossControlFactory _crossControlFactory;
        readonly ITextContentFolder _textContentFolder;

        string _title;
        string _warningMessage;

        IWebHostingSession _webHostingSession;
        IWebViewChannel _channel;
        ICrossHeaderControl _header;
        /// <summary>
        /// Incremented on every unload; the hosting setup takes a copy before awaiting session
        /// creation and compares it afterwards to detect an unload in between.
        /// </summary>
        int _unloadCount;

        public TextContentViewerPage(IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory, ICrossControlFactory crossControlFactory,
            ITextContentFolder textContentFolder)
        {
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _crossControlFactory = crossControlFactory;
            _textContentFolder = textContentFolder;
        }

        /// <summary>
        /// Read only when CreateHeader runs during enumeration of CreateContent, so it must be
        /// called before that to take effect; the same holds for WithWarningMessage.
        /// </summary>
        public TextContentViewerPage WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public TextContentViewerPage WithWarningMessage(string message)
        {
            _warningMessage = message;
            return this;
        }

        /// <summary>
        /// Iterator: each control is created only as the sequence is enumerated, so enumerating it
        /// twice builds a second header and web view and starts a second hosting setup.
        /// </summary>
        public IEnumerable<CrossPageElement> CreateContent()
        {
            yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);

            // A null or empty message skips this element, leaving just the header and the web
            // view.
            if (HasWarningMessage())
                yield return new CrossPageElement(CreateWarningMessage(), CrossPageElementSizing.Wrap);

            yield return new CrossPageElement(CreateWebView(), CrossPageElementSizing.Wrap);
        }

        ICrossHeaderControl CreateHeader()
        {
            // Kept in a field so OnProgressBarChanged can push later progress bar changes onto it.
            _header = _crossControlFactory.CreateHeader();
            _header.Title = _title ?? string.Empty;

            _header.LeftActions = new ICrossHeaderActionItem[]
            {
                new StandardHeaderTextActionItem(Strings.DialogClose, RequestClose)
            };

            _header.ProgressBar = ProgressBar;

            return _header;
        }

        /// <summary>
        /// Before the header is created, or after unload clears it, only the base handling runs.
        /// </summary>
        protected override void OnProgressBarChanged()
        {
            if (_header != null)
                _header.ProgressBar = ProgressBar;

            base.OnProgressBarChanged();
        }

        bool HasWarningMessage()
        {
            return !string.IsNullOrEmpty(_warningMessage);
        }

        ICrossMessageControl CreateWarningMessage()
        {
            var control = _crossControlFactory.CreateMessage();
            // The warning text is displayed at the Information level.
            control.Level = MessageBlockLevel.Information;
            control.Message = _warningMessage;

            return control;
        }

        ICrossWebViewControl CreateWebView()
        {
            var control = _crossControlFactory.CreateWebView();
            control.OpenLinksExternally = true;

            // Not awaited, so the control is returned at once and its channel and Uri are filled
            // in later by the background setup.
            HostFormattedContentPreviewAsync(control).Forget();

            return control;
        }

        async Task HostFormattedContentPreviewAsync(ICrossWebViewControl webView)
        {
            // Because Finish sits in the finally block, every Start is matched by a Finish, even
            // on an early return or an exception.
            ProgressTracker?.Start();

            try
            {
                var unloadCount = _unloadCount;
                var session = await _webHostingSessionFactory.CreateSessionAsync();
                // For example, if the copy is 0 and an unload ran during the await, the field is 1
                // and the new session is discarded.
                if (unloadCount != _unloadCount)
                {
                    // The page was unloaded while the session was being created.
                    session?.Dispose();
                    return;
                }

                _webHostingSession = session;

                // The channel is built with this page as its bridge target, which is where the
                // HandlesWebInvocation methods below are declared.
                _channel = _webViewChannelBuilderFactory.CreateBridged(this)
                    .AttachedToHostingSession(_webHostingSession)
                    .WithProgressTracker(ProgressTracker)
                    .Build();

                webView.Channel = _channel;

                // Shared web assets come from the framework data library's assembly under "common";
                // the page's own assets are mapped at the root.
                _webHostingSession.MapFolder(WebPath.FromPathSegments("common"),
                    new ResourceFolderWebRequestHandler(typeof(ITextContentFolder).GetTypeInfo().Assembly, "Data.Text.WebContent"));

                _webHostingSession.MapFolder(WebPath.Root,
                    new ResourceFolderWebRequestHandler(GetType(), "WebContent"));

                // GET requests for "content" and any path beneath it are answered from the text
                // content folder.
                _webHostingSession.RegisterHandler("GET",
                    WebPath.FromPathSegments("content"),
                    WebDynamicRouteType.ExactAndSubPaths,
                    new TextContentWebRequestHandler(_textContentFolder));

                // The Uri is set only after every folder and route is mapped, so the page's first
                // requests find their handlers.
                webView.Uri = _webHostingSession.ComposeUri(WebPath.FromPathSegments("index.html"));
            }
            finally
            {
                ProgressTracker?.Finish();
            }
        }

        /// <summary>
        /// Target of the "contentLoaded" web invocation; it currently takes no action.
        /// </summary>
        [HandlesWebInvocation("contentLoaded")]
        public void Handle_ContentLoaded()
        {
        }

        [HandlesWebInvocation("contentLoadingFailed")]
        public void Handle_ContentLoadingFailed()
        {
        }

        /// <summary>
        /// The counter is incremented first, so a setup still awaiting its session drops that
        /// session when the await returns.
        /// </summary>
        public override void OnUnload()
        {
            _unloadCount++;
            _webHostingSession?.Dispose();
            _channel?.Dispose();

            _channel = null;
            _header = null;

            base.OnUnload();
        }
    }
}

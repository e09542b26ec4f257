/*
 * Hosts a plain-text editor as a web page inside a web view and builds the page from a header, an
 * optional timestamp toolbar and that view. The builder methods store settings, and CreateContent
 * turns them into controls. CreateWebViewControl starts HostTextEditorAsync, which opens a local
 * web hosting session, connects a bridged channel and serves the editor's resources and content
 * routes. Calls to the web side go out through the Invoke_ methods, and the web side calls back
 * through the Handle_ methods. Saving starts progress in Invoke_SaveContent, and "contentSaved" or
 * "contentSavingFailed" finishes it. OnUnload disposes the session and channel and clears the
 * fields that pending work checks.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedText;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Data.Text.Content;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.PlainTextEditor
{
    public partial class PlainTextEditorPage : CrossPage, ICrossPageWithControlContent
    {
        /// <summary>
        /// Shared by all instances; it records save failures from the web side and failures of the
        /// save callback.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<PlainTextEditorPage>();

        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly ITimestampProvider _timestampProvider;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IDialogManager _dialogManager;
        private readonly IEditingTextContentFolder _textContentFolder;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IStorageItemRepository _storageItemRepository;

        private string _title;

        private TextProcessingOptions _options;
        private int? _maxLength;
        private Func<Task> _onContentSaved;
        private Action _onCancel;

        /// <summary>
        /// These stay null until the controls are created or hosting finishes, and OnUnload sets
        /// them back to null, so later callbacks use null checks to tell whether the page is still
        /// live.
        /// </summary>
        private ICrossWebViewControl _webView;
        private IWebHostingSession _webHostingSession;
        private IBridgedWebViewChannel _channel;
        private ICrossHeaderControl _header;

        public PlainTextEditorPage(
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            ITimestampProvider timestampProvider,
            ICrossControlFactory crossControlFactory,
            IDialogManager dialogManager,
            IEditingTextContentFolder textContentFolder,
            IMainThreadDispatcher mainThreadDispatcher,
            IStorageItemRepository storageItemRepository)
        {
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _timestampProvider = timestampProvider;
            _crossControlFactory = crossControlFactory;
            _dialogManager = dialogManager;
            _textContentFolder = textContentFolder;
            _mainThreadDispatcher = mainThreadDispatcher;
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// Each builder method returns this so calls can be chained. CreateContent reads the stored
        /// values when it is enumerated, so they should be set before then.
        /// </summary>
        public PlainTextEditorPage WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public PlainTextEditorPage WithTextProcessingOptions(TextProcessingOptions options)
        {
            _options = options;
            return this;
        }

        public PlainTextEditorPage WithMaxLength(int? maxLength)
        {
            _maxLength = maxLength;
            return this;
        }

        public PlainTextEditorPage OnContentSaved(Func<Task> onSavedAsync)
        {
            _onContentSaved = onSavedAsync;
            return this;
        }

        public PlainTextEditorPage OnCancel(Action onCancel)
        {
            _onCancel = onCancel;
            return this;
        }

        /// <summary>
        /// This is an iterator, so the controls are built only on enumeration. Each new enumeration
        /// creates a new web view and starts hosting again.
        /// </summary>
        public IEnumerable<CrossPageElement> CreateContent()
        {
            yield return new CrossPageElement(CreateHeaderControl(), CrossPageElementSizing.Wrap);

            if (HasToolbarItems())
                yield return new CrossPageElement(CreateToolbarControl(), CrossPageElementSizing.Wrap);

            yield return new CrossPageElement(CreateWebViewControl(),
                verticalSizing: CrossPageElementSizing.Fill);
        }

        private bool HasToolbarItems()
        {
            // The toolbar appears only when the options include InsertTimestamp, which is the only
            // item it offers.
            return _options.HasFlag(TextProcessingOptions.InsertTimestamp);
        }

        protected override void OnProgressBarChanged()
        {
            // The header may not exist yet when the progress bar changes, so it receives the bar
            // only once it has been created.
            if (_header != null)
            {
                _header.ProgressBar = ProgressBar;
            }

            base.OnProgressBarChanged();
        }

        private ICrossToolbarControl CreateToolbarControl()
        {
            var toolbarControl = _crossControlFactory.CreateToolbar();
            toolbarControl.Items = new ICrossToolbarItem[]
            {
                new ToolbarActionItem("timestamp", CrossImage.FromResource("textprocessing_toolbar_icon_timestamp"), OnTimestampActionExecuted),
                new ToolbarSeparatorItem()
            };

            return toolbarControl;
        }

        private ICrossWebViewControl CreateWebViewControl()
        {
            _webView = _crossControlFactory.CreateWebView();
            // Hosting runs without being awaited, so the control is returned at once and gets its
            // Uri only after the session is ready.
            HostTextEditorAsync(_webView).Forget();
            return _webView;
        }

        private async Task HostTextEditorAsync(ICrossWebViewControl webView)
        {
            ProgressTracker?.Start();
            try
            {

                _webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();
                // The webView parameter still holds the control here, so the field is what shows
                // whether OnUnload ran during the await.
                if (_webView == null)
                {
                    // The page was unloaded while the session was being created.
                    _webHostingSession?.Dispose();
                    return;
                }
                _channel = _webViewChannelBuilderFactory
                    .CreateBridged(this)
                    .AttachedToHostingSession(_webHostingSession)
                    .WithProgressTracker(ProgressTracker)
                    .Build();

                webView.Channel = _channel;

                // These shared resources come from the framework data library's assembly. The root
                // mapping below is fixed to PlainTextEditorPage's assembly.
                _webHostingSession.MapFolder(WebPath.FromPathSegments("common"),
                    new ResourceFolderWebRequestHandler(typeof(IEditingTextContentFolder).GetTypeInfo().Assembly, "Data.Text.WebContent"));
                // Registered after "common", so the editor's own resources answer every other path
                // under the root.
                _webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(typeof(PlainTextEditorPage), "WebContent"));

                // GET serves the content at "content" and any sub-path, while PUT accepts only the
                // exact "content" path and stores the edited text through the storage repository.
                _webHostingSession.RegisterHandler("GET", WebPath.FromPathSegments("content"), routeType: WebDynamicRouteType.ExactAndSubPaths,
                    requestHandler: new TextContentWebRequestHandler(_textContentFolder));
                _webHostingSession.RegisterHandler("PUT", WebPath.FromPathSegments("content"), routeType: WebDynamicRouteType.ExactPath,
                    requestHandler: new EditingTextContentWebRequestHandler(_storageItemRepository, _textContentFolder));

                // The Uri is assigned last so that every folder and handler exists before the web
                // page makes its first request.
                webView.Uri = _webHostingSession.ComposeUri(WebPath.Root);
            }
            finally
            {
                // Progress is finished even if session creation throws. The exception still ends
                // the task, which the caller discards with Forget.
                ProgressTracker?.Finish();
            }

        }

        private void OnTimestampActionExecuted(string id)
        {
            // The toolbar item id is ignored because the toolbar has only one action, which
            // prepends the current timestamp to the editor text.
            Invoke_PrependContent(_timestampProvider.GetCurrentTimestamp()).Forget();
        }

        private void SaveContent()
        {
            Invoke_SaveContent().Forget();
        }

        [InvokesWebMethod("prependContent")]
        public async Task Invoke_PrependContent(string content)
        {
            // Before hosting completes or after unload, _channel is null and the call does
            // nothing.
            if (_channel != null)
            {
                await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(content));
            }
        }

        [InvokesWebMethod("saveContent")]
        public async Task Invoke_SaveContent()
        {
            if (_channel != null)
            {
                // This progress stays open until the web side reports "contentSaved" or
                // "contentSavingFailed". If the channel is null, neither progress nor a request is
                // started.
                ProgressTracker?.Start();
                await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs());
            }
        }

        [HandlesWebInvocation("getMaxLength")]
        public int Handle_GetMaxLength()
        {
            // The web side receives -1 when no limit was set, so WithMaxLength(null) sends -1 and
            // WithMaxLength(500) sends 500.
            return _maxLength ?? -1;
        }

        [HandlesWebInvocation("contentSaved")]
        public void Handle_OnContentSaved()
        {
            ProgressTracker?.Finish();
            // The handler returns at once, and the save callback and the closing of the page run
            // later through the main-thread dispatcher.
            _mainThreadDispatcher.Invoke(() => OnContentSavedAsync().Forget());
        }

        [HandlesWebInvocation("contentSavingFailed")]
        public void Handle_ContentSavingFailed(string message)
        {
            ProgressTracker?.Finish();
            // The user sees only the generic failure text, while the detail from the web side goes
            // to the log.
            _dialogManager.ShowDialog(DorvaLin.Core.Base.Resource.Strings.Strings.ErrorTitle, DorvaLin.Core.Base.Resource.Strings.Strings.TextEditorApplyingChangesFailedMessage);
            Logger.Error("Failed to upload editor content: " + message);
        }

        [HandlesWebInvocation("cancel")]
        public void Handle_Cancel()
        {
            // The page asks to close before the cancel callback runs, and the callback is
            // optional.
            RequestClose();
            _onCancel?.Invoke();
        }

        [HandlesWebInvocation("requestInputFocus")]
        public void Handle_OnRequestInputFocus()
        {
            // The null check covers a page that is unloaded before the dispatched action runs.
            _mainThreadDispatcher.Invoke(() => { _webView?.RequestInputFocus(); });
        }

        [HandlesWebInvocation("contentLoaded")]
        public void Handle_ContentLoaded()
        {
        }

        [HandlesWebInvocation("contentLoadingFailed")]
        public void Handle_ContentLoadingFailed()
        {
        }

        /// <summary>
        /// RequestClose is reached only after the callback succeeds. Any exception, including one
        /// from RequestClose, is shown as the generic error and logged, and the editor stays open.
        /// </summary>
        private async Task OnContentSavedAsync()
        {
            try
            {
                if (_onContentSaved != null)
                    await _onContentSaved();

                RequestClose();
            }
            catch (Exception exception)
            {
                _dialogManager.ShowDialog(DorvaLin.Core.Base.Resource.Strings.Strings.ErrorTitle, DorvaLin.Core.Base.Resource.Strings.Strings.TextEditorApplyingChangesFailedMessage);
                Logger.Error("Failed to apply edited content",  exception);
            }
        }

        public override void OnUnload()
        {
            // Disposing the session ends the hosted routes. Clearing _webView also stops a
            // HostTextEditorAsync still awaiting its session, which then disposes the session it
            // receives.
            _webHostingSession?.Dispose();
            _channel?.Dispose();

            _channel = null;
            _webView = null;
            _header = null;

            base.OnUnload();
        }
    }
}

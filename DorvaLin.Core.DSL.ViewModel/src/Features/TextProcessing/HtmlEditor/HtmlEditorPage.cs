/*
 * Hosts an HTML text editor in a web view, serves it from a local web hosting session, and
 * exchanges calls with the editor script over a bridged channel. The With* and On* setters
 * configure the page before CreateContent builds the header, toolbar and web view. Creating the
 * web view starts HostTextEditorAsync in the background, which maps the resource folders and
 * content routes and then loads index.html. Toolbar and header actions reach the script through
 * the Invoke_ methods, and the script answers through the Handle_ methods, which update toolbar
 * items, report whether saving worked or close the page. OnUnload disposes the session and channel
 * and clears the fields that the pending async paths check, so calls arriving late do nothing.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Reflection;
    using VelreRa.Extensions;
    using VelreRa.Logging;
    using VelreRa.Storage;
    using DorvaLin.Core.Base.Feature;
    using DorvaLin.Core.Base.Resource.Strings;
    using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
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
    using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
    using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
    using DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedText;
    using DorvaLin.Core.Storage.Files;

    /// <summary>
    /// The page supplies its layout through CreateContent, and its methods marked with the web
    /// attributes are bound to the editor script once HostTextEditorAsync has built the channel.
    /// </summary>
    public class HtmlEditorPage : CrossPage, ICrossPageWithControlContent
    {
        private static readonly ILogger Logger = LogManager.Get<HtmlEditorPage>();

        /// <summary>
        /// Passed as both maxWidth and maxHeight to the image service, so every resized JPEG or PNG
        /// is bounded by 1024 in each direction.
        /// </summary>
        private const int MAX_IMAGE_DIMENSION = 1024;

        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly ViewModel.Features.TextProcessing.Timestamp.ITimestampProvider _timestampProvider;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IDialogManager _dialogManager;
        private readonly Framework.Data.Text.Content.IEditingTextContentFolder _textContentFolder;
        private readonly ICustomHtmlEditorProvider _customHtmlEditorProvider;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ICrossFilePicker _crossFilePicker;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        private readonly IFeatureSet _featureSet;
        /// <summary>
        /// These four fields are set only by the fluent setters and are read later: the title when
        /// the header is created, the options when the toolbar items are first built, and the
        /// callbacks after a save or a cancel.
        /// </summary>
        private string _title;
        private TextProcessingOptions _options;
        private Func<Task> _onContentSavedAsync;
        private Action _onCancel;
        /// <summary>
        /// The fields from here to _header are filled during content creation and hosting, and
        /// OnUnload sets them back to null; the null checks elsewhere treat null as meaning the
        /// page is closed or not yet ready.
        /// </summary>
        private ICrossWebViewControl _webView;
        private IWebHostingSession _webHostingSession;
        private IBridgedWebViewChannel _channel;
        private EditingTextContentWebRequestHandler _contentWebRequestHandler;
        private ICrossHeaderControl _header;
        /// <summary>
        /// A single lazily built array is shared by the toolbar control and the state callbacks, so
        /// a change made by Handle_CommandStateChanged or Handle_CommandVisibilityChanged reaches
        /// the items actually on screen.
        /// </summary>
        private readonly Lazy<ICrossToolbarItem[]> _toolbarItems;

        public HtmlEditorPage(
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            ViewModel.Features.TextProcessing.Timestamp.ITimestampProvider timestampProvider,
            ICrossControlFactory crossControlFactory,
            IDialogManager dialogManager,
            Framework.Data.Text.Content.IEditingTextContentFolder textContentFolder,
            ICustomHtmlEditorProvider customHtmlEditorProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            IStorageItemRepository storageItemRepository,
            ICrossFilePicker crossFilePicker,
            IImageManipulationService imageManipulationService,
            ISelectorPopupBuilderFactory selectorPopupBuilderFactory,
            IFeatureSet featureSet)
        {
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _timestampProvider = timestampProvider;
            _crossControlFactory = crossControlFactory;
            _dialogManager = dialogManager;
            _textContentFolder = textContentFolder;
            _customHtmlEditorProvider = customHtmlEditorProvider;
            _mainThreadDispatcher = mainThreadDispatcher;
            _storageItemRepository = storageItemRepository;
            _crossFilePicker = crossFilePicker;
            _imageManipulationService = imageManipulationService;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
            _featureSet = featureSet;
            // Building is deferred until first access because CreateToolbarItems reads _options,
            // which WithTextProcessingOptions sets only after construction.
            _toolbarItems = new Lazy<ICrossToolbarItem[]>(() => this.CreateToolbarItems().ToArray());
        }

        /// <summary>
        /// The setters return the page so calls can be chained. They must run before CreateContent,
        /// because the title is read once when the header is built and the options once when the
        /// toolbar is first built.
        /// </summary>
        public HtmlEditorPage WithTitle(string title)
        {
            this._title = title;

            return this;
        }

        public HtmlEditorPage WithTextProcessingOptions(TextProcessingOptions options)
        {
            this._options = options;

            return this;
        }

        public HtmlEditorPage OnContentSaved(Func<Task> onSavedAsync)
        {
            this._onContentSavedAsync = onSavedAsync;

            return this;
        }

        public HtmlEditorPage OnCancel(Action onCancel)
        {
            this._onCancel = onCancel;

            return this;
        }

        /// <summary>
        /// The id strings here are what Handle_CommandStateChanged and
        /// Handle_CommandVisibilityChanged look up. OnToolbarActionExecuted forwards the string it
        /// receives to the script's executeCommand.
        /// </summary>
        private IEnumerable<ICrossToolbarItem> CreateToolbarItems()
        {
            yield return new ToolbarToggleItem("bold", CrossImage.FromResource("textprocessing_toolbar_icon_bold"), this.OnToolbarActionExecuted);
            yield return new ToolbarToggleItem("italic", CrossImage.FromResource("textprocessing_toolbar_icon_italic"), this.OnToolbarActionExecuted);
            yield return new ToolbarToggleItem("underline", CrossImage.FromResource("textprocessing_toolbar_icon_underline"), this.OnToolbarActionExecuted);
            yield return new ToolbarToggleItem("strikethrough", CrossImage.FromResource("textprocessing_toolbar_icon_strikethrough"), this.OnToolbarActionExecuted);

            yield return new ToolbarToggleItem("unorderedlist", CrossImage.FromResource("textprocessing_toolbar_icon_unordered_list"), this.OnToolbarActionExecuted);
            yield return new ToolbarToggleItem("orderedlist", CrossImage.FromResource("textprocessing_toolbar_icon_ordered_list"), this.OnToolbarActionExecuted);

            // Inserting an image opens the native photo picker instead of sending a script
            // command, while resizeimage is forwarded to the script like the formatting commands.
            yield return new ToolbarActionItem("insertimage", CrossImage.FromResource("textprocessing_toolbar_icon_image"), this.OnInsertImageActionExecuted);
            yield return new ToolbarActionItem("resizeimage", CrossImage.FromResource("textprocessing_toolbar_icon_image_resize"), this.OnToolbarActionExecuted);

            // The timestamp button exists only when the InsertTimestamp flag is set. Because the
            // list is built once, changing the options after the toolbar exists has no effect.
            if (this._options.HasFlag(TextProcessingOptions.InsertTimestamp))
            {
                yield return new ToolbarActionItem("timestamp", CrossImage.FromResource("textprocessing_toolbar_icon_timestamp"), this.OnTimestampActionExecuted);
            }
        }

        /// <summary>
        /// The header and toolbar take only the size they need and the web view fills the rest.
        /// Creating the web view also starts hosting the editor.
        /// </summary>
        public IEnumerable<CrossPageElement> CreateContent()
        {
            yield return new CrossPageElement(this.CreateHeaderControl(), CrossPageElementSizing.Wrap);
            yield return new CrossPageElement(this.CreateToolbarControl(), CrossPageElementSizing.Wrap);
            yield return new CrossPageElement(this.CreateWebViewControl(), CrossPageElementSizing.Fill);
        }

        /// <summary>
        /// The header is kept in a field so that OnProgressBarChanged can later push a new progress
        /// bar to it.
        /// </summary>
        private ICrossHeaderControl CreateHeaderControl()
        {
            this._header = this._crossControlFactory.CreateHeader();
            this._header.Title = this._title ?? string.Empty;
            this._header.LeftActions = new ICrossHeaderActionItem[] { new StandardHeaderTextActionItem(
                Strings.CancelButtonCaption,
                action: this.Handle_Cancel) };
            // Done asks the script to save, without awaiting. The outcome comes back later through
            // contentSaved or contentSavingFailed.
            this._header.RightActions = new ICrossHeaderActionItem[] { new StandardHeaderDefaultActionItem(
                Strings.DoneButtonCaption,
                action: () => this.Invoke_SaveContent().Forget()) };

            this._header.ProgressBar = this.ProgressBar;

            return this._header;
        }

        /// <summary>
        /// Before the header exists there is nothing to update, and CreateHeaderControl reads the
        /// current progress bar when it runs.
        /// </summary>
        protected override void OnProgressBarChanged()
        {
            if (this._header != null)
            {
                this._header.ProgressBar = this.ProgressBar;
            }

            base.OnProgressBarChanged();
        }

        private ICrossToolbarControl CreateToolbarControl()
        {
            var toolbarControl = this._crossControlFactory.CreateToolbar();
            toolbarControl.Items = this._toolbarItems.Value;

            return toolbarControl;
        }

        /// <summary>
        /// The control is returned at once while hosting runs without being awaited, so the editor
        /// page is loaded only after the session and routes are ready.
        /// </summary>
        private ICrossWebViewControl CreateWebViewControl()
        {
            this._webView = this._crossControlFactory.CreateWebView();
            this._webView.OpenLinksExternally = true;

            this.HostTextEditorAsync(this._webView).Forget();

            return this._webView;
        }

        /// <summary>
        /// Start and Finish bracket the whole setup, and the finally block ends progress even when
        /// session creation or mapping throws, or when the page was unloaded.
        /// </summary>
        private async Task HostTextEditorAsync(ICrossWebViewControl webView)
        {
            try
            {
                this.ProgressTracker?.Start();

                this._webHostingSession = await this._webHostingSessionFactory.CreateSessionAsync();
                // OnUnload clears _webView. If it ran while CreateSessionAsync was pending,
                // _webHostingSession was still null at that moment and could not be disposed
                // there, so the new session is disposed here instead.
                if (this._webView == null)
                {
                    // The page was unloaded while the session was being created.
                    this._webHostingSession?.Dispose();
                    return;
                }

                // The channel is bridged to this page object, so the script can call its
                // HandlesWebInvocation methods and the InvokesWebMethod methods can post to the
                // script.
                this._channel = this._webViewChannelBuilderFactory
                    .CreateBridged(this)
                    .AttachedToHostingSession(this._webHostingSession)
                    .WithProgressTracker(this.ProgressTracker)
                    .Build();

                // The channel is attached before the Uri is set at the end, so the bridge is in
                // place when the editor page starts loading.
                webView.Channel = this._channel;

                // Shared web content is served under "common" from the framework data library's
                // embedded resources.
                this._webHostingSession.MapFolder(
                    WebPath.FromPathSegments("common"),
                    new ResourceFolderWebRequestHandler(
                        typeof(IEditingTextContentFolder).GetTypeInfo().Assembly,
                        "Data.Text.WebContent"));

                // The root path serves embedded resources from a WebContent folder next to this
                // page type.
                this._webHostingSession.MapFolder(
                    WebPath.Root,
                    new ResourceFolderWebRequestHandler(
                        baseType: typeof(HtmlEditorPage),
                        baseFolder: "WebContent"));

                // A custom editor folder is optional. When the provider returns null, nothing is
                // mapped under "editor".
                var editorFolder = await this._customHtmlEditorProvider.GetHtmlEditorFolderAsync();
                if (editorFolder != null)
                {
                    this._webHostingSession.MapFolder(
                        WebPath.FromPathSegments("editor"),
                        new StorageFolderWebRequestHandler(editorFolder));
                }

                // GET on "content" reads the text through a read-only handler, while PUT and POST
                // share a single editing handler that also stores uploaded resources.
                this._webHostingSession.RegisterHandler(
                    "GET",
                    WebPath.FromPathSegments("content"),
                    WebDynamicRouteType.ExactPath,
                    new TextContentWebRequestHandler(this._textContentFolder));

                // The handler is kept in a field. InsertImageAsync uses it as a sign that setup
                // has finished, and AddResourceAsync stores picked files through it. Uploads pass
                // through ProcessUploadedFileAsync on their way in.
                this._contentWebRequestHandler = new EditingTextContentWebRequestHandler(
                    this._storageItemRepository,
                    this._textContentFolder,
                    new TextContentWebRequestHandlerResourcePostProcessor(
                        this.ProcessUploadedFileAsync));
                this._webHostingSession.RegisterHandler(
                    "PUT",
                    WebPath.FromPathSegments("content"),
                    WebDynamicRouteType.ExactPath,
                    this._contentWebRequestHandler);
                this._webHostingSession.RegisterHandler(
                    "POST",
                    WebPath.FromPathSegments("content"),
                    WebDynamicRouteType.ExactPath,
                    this._contentWebRequestHandler);

                // The Uri is set last, so the editor loads only after every folder and route above
                // is registered.
                webView.Uri = this._webHostingSession.ComposeUri(
                    WebPath.FromPathSegments("index.html"));
            }
            finally
            {
                this.ProgressTracker?.Finish();
            }
        }

        private void OnToolbarActionExecuted(string commandId)
        {
            this.Invoke_ExecuteCommand(commandId).Forget();
        }

        /// <summary>
        /// The string argument is ignored. The provider's current timestamp text is prepended to
        /// the content by the script.
        /// </summary>
        private void OnTimestampActionExecuted(string obj)
        {
            this.Invoke_PrependContent(
                this._timestampProvider.GetCurrentTimestamp())
                .Forget();
        }

        private void OnInsertImageActionExecuted(string commandId)
        {
            this.InsertImageAsync().Forget();
        }

        /// <summary>
        /// Any failure, whether from the picker, the resizing or storage, is only logged, and the
        /// user gets no dialog.
        /// </summary>
        private async Task InsertImageAsync()
        {
            if (this._contentWebRequestHandler == null)
            {
                // We haven't finished our configuration yet. Just ignore for now.
                return;
            }

            try
            {
                var filePickerResult = await this._crossFilePicker.ChoosePhoto(
                    Strings.FormattedTextFieldInsertImageMenuCaption,
                    FilePickMode.PhotoFromCamera, FilePickMode.PhotoFromGallerySingleOnly);
                // A null result, or a result without a single file, is treated as the user
                // cancelling, and nothing is inserted.
                if (filePickerResult?.SingleFile is ICrossPlatformFile imageFile)
                {
                    var resource = await this.AddResourceAsync(imageFile);

                    // Only the stored file's name is passed to the script as the image source.
                    await this.Invoke_InsertImage(resource.File.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to insert image", ex);
            }
        }

        /// <summary>
        /// The MIME check ignores case, so "IMAGE/PNG" qualifies. A qualifying image is resized
        /// into a temporary file with the same name and content type, and that copy is stored.
        /// Anything else, such as a GIF, is stored unchanged.
        /// </summary>
        private async Task<TextContentResource> AddResourceAsync(ICrossPlatformFile file)
        {
            if (file.ContentType.MimeTypeValid
                && (string.Equals(file.ContentType.MimeType, "image/jpeg", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file.ContentType.MimeType, "image/png", StringComparison.OrdinalIgnoreCase)))
            {
                var resizedFile = this._storageItemRepository
                    .GetTemporaryFile(file.Name, file.ContentType);

                await this.ResizeImageAsync(file, resizedFile);

                return await this._contentWebRequestHandler.AddResourceAsync(resizedFile);
            }
            else
            {
                return await this._contentWebRequestHandler.AddResourceAsync(file);
            }
        }

        /// <summary>
        /// This is the post-processor for files uploaded through PUT or POST on "content". It uses
        /// the same JPEG/PNG test as AddResourceAsync, resizes those images into target and copies
        /// any other file as it is.
        /// </summary>
        private async Task ProcessUploadedFileAsync(ICrossPlatformFile source, ICrossPlatformFile target)
        {
            if (source.ContentType.MimeTypeValid
                && (string.Equals(source.ContentType.MimeType, "image/jpeg", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(source.ContentType.MimeType, "image/png", StringComparison.OrdinalIgnoreCase)))
            {
                await this.ResizeImageAsync(source, target);
            }
            else
            {
                await source.CopyToAsync(target);
            }
        }

        private async Task ResizeImageAsync(ICrossPlatformFile source, ICrossPlatformFile target)
        {
            await this._imageManipulationService.ResizeImageAsync(
                source,
                target,
                maxWidth: MAX_IMAGE_DIMENSION,
                maxHeight: MAX_IMAGE_DIMENSION);
        }

        /// <summary>
        /// Each Invoke_ method passes its own name through nameof, which is the member that carries
        /// the InvokesWebMethod attribute naming the script function.
        /// </summary>
        [InvokesWebMethod("executeCommand")]
        public async Task Invoke_ExecuteCommand(string commandId)
        {
            if (this._channel == null)
            {
                // Likely this page has been closed. Ignore.
                return;
            }

            await this._channel.WebBridge.PostAsync(
                this._channel.WebBridge.CollectArgs(commandId),
                nameof(this.Invoke_ExecuteCommand));
        }

        [InvokesWebMethod("insertImage")]
        public async Task Invoke_InsertImage(string src)
        {
            if (this._channel == null)
            {
                // Likely this page has been closed. Ignore.
                return;
            }

            await this._channel.WebBridge.PostAsync(
                this._channel.WebBridge.CollectArgs(src),
                nameof(this.Invoke_InsertImage));
        }

        [InvokesWebMethod("resizeImage")]
        public async Task Invoke_ResizeImage(int sizePercent)
        {
            if (this._channel == null)
            {
                // Likely this page has been closed. Ignore.
                return;
            }

            await this._channel.WebBridge.PostAsync(
                this._channel.WebBridge.CollectArgs(sizePercent),
                nameof(this.Invoke_ResizeImage));
        }

        [InvokesWebMethod("prependContent")]
        public async Task Invoke_PrependContent(string content)
        {
            if (this._channel == null)
            {
                // Likely this page has been closed. Ignore.
                return;
            }

            await this._channel.WebBridge.PostAsync(
                this._channel.WebBridge.CollectArgs(content),
                nameof(this.Invoke_PrependContent));
        }

        [InvokesWebMethod("saveContent")]
        public async Task Invoke_SaveContent()
        {
            if (this._channel == null)
            {
                // Likely this page has been closed. Ignore.
                return;
            }

            // Progress started here is finished by Handle_OnContentSaved or Handle_SavingFailed,
            // whichever the script reports.
            this.ProgressTracker?.Start();

            await this._channel.WebBridge.PostAsync(
                this._channel.WebBridge.CollectArgs(),
                nameof(this.Invoke_SaveContent));
        }

        [HandlesWebInvocation("commandStateChanged")]
        public void Handle_CommandStateChanged(string commandId, bool active)
        {
            // Only toggle items are searched, so an unknown id or the id of an action item is
            // ignored. The change is applied through the main thread dispatcher.
            var toggleItem = this._toolbarItems.Value.OfType<ToolbarToggleItem>()
                .FirstOrDefault(item => item.Id == commandId);
            if (toggleItem == null)
            {
                return;
            }

            this._mainThreadDispatcher.Invoke(() => toggleItem.Active = active);
        }

        [HandlesWebInvocation("commandVisibilityChanged")]
        public void Handle_CommandVisibilityChanged(string commandId, bool visible)
        {
            // Only action items are searched here: insertimage, resizeimage and, when enabled,
            // timestamp. Toggle ids are ignored.
            var actionItem = this._toolbarItems.Value.OfType<ToolbarActionItem>()
                .FirstOrDefault(item => item.Id == commandId);
            if (actionItem == null)
            {
                return;
            }

            this._mainThreadDispatcher.Invoke(() => actionItem.Visible = visible);
        }

        [HandlesWebInvocation("contentSaved")]
        public void Handle_OnContentSaved()
        {
            // This finishes the progress started by Invoke_SaveContent, then runs the caller's
            // save callback on the main thread.
            this.ProgressTracker?.Finish();

            this._mainThreadDispatcher.Invoke(() => this.OnContentSavedAsync().Forget());
        }

        [HandlesWebInvocation("contentSavingFailed")]
        public void Handle_SavingFailed(string message)
        {
            this.ProgressTracker?.Finish();

            this._dialogManager.ShowDialog(
                Strings.ErrorTitle,
                Strings.TextEditorApplyingChangesFailedMessage);

            // The script's message goes only to the log. The user sees the generic error text
            // shown above.
            Logger.Error("Failed to upload editor content: " + message);
        }

        [HandlesWebInvocation("cancel")]
        public void Handle_Cancel()
        {
            this.RequestClose();
            this._onCancel?.Invoke();
        }

        [HandlesWebInvocation("requestInputFocus")]
        public void Handle_OnRequestInputFocus()
        {
            this._mainThreadDispatcher.Invoke(() => this._webView?.RequestInputFocus());
        }

        [HandlesWebInvocation("contentLoaded")]
        public void Handle_ContentLoaded()
        {
            // Ignored
        }

        [HandlesWebInvocation("contentLoadingFailed")]
        public void Handle_ContentLoadingFailed()
        {
            // Ignored
        }

        [HandlesWebInvocation("showResizeImageDialog")]
        public async Task Handle_ShowResizeImageDialog(int sizePercent)
        {
            // The current size is preselected only when it is exactly 25, 50 or 100. For example,
            // 75 leaves no item marked.
            var result = await this._selectorPopupBuilderFactory.CreateSingleSelect<int>()
                .WithCaption(Strings.ImageQualitySelectorLabel)
                .WithCancelButton(null)
                .WithItem(Strings.FormattedTextFieldImageScalingOptionSmall, 25, sizePercent == 25)
                .WithItem(Strings.FormattedTextFieldImageScalingOptionMedium, 50, sizePercent == 50)
                .WithItem(Strings.FormattedTextFieldImageScalingOptionLarge, 100, sizePercent == 100)
                .Build()
                .ShowAsync();

            // Cancelling the selector produces a result other than Selected, and the image is left
            // as it is.
            if (result.Type == SelectorPopupResultType.Selected)
            {
                await this.Invoke_ResizeImage(result.Value);
            }
        }

        /// <summary>
        /// The page closes only after the caller's callback finishes without throwing. If the
        /// callback throws, the page stays open with an error dialog so the edited content is not
        /// lost.
        /// </summary>
        private async Task OnContentSavedAsync()
        {
            try
            {
                if (this._onContentSavedAsync != null)
                {
                    await this._onContentSavedAsync();
                }

                this.RequestClose();
            }
            catch (Exception ex)
            {
                this._dialogManager.ShowDialog(
                    Strings.ErrorTitle,
                    Strings.TextEditorApplyingChangesFailedMessage);

                Logger.Error("Failed to apply edited content", ex);
            }
        }

        public override void OnUnload()
        {
            // The session is disposed before the channel. Clearing the fields afterwards makes the
            // Invoke_ methods, HostTextEditorAsync and InsertImageAsync see the page as closed if
            // they run later.
            this._webHostingSession?.Dispose();
            this._channel?.Dispose();

            this._channel = null;
            this._webView = null;
            this._header = null;

            this._contentWebRequestHandler = null;

            base.OnUnload();
        }
    }
}

/*
 * Backs a form field that shows and edits a text value in one of three display types: plain text
 * inline, a plain preview, or formatted content rendered in a web view. For formatted values, the
 * content folder is served through a local web hosting session and a bridged channel, and the web
 * page reports its rendered height back through handler methods. Tapping the content opens a
 * read-only viewer popup or an HTML or plain-text editor popup, depending on mode, input state and
 * display type. Inline editing keeps typed text in a cache until editing finishes.
 * LoadInitialAsync attaches the value, ApplyContext and content changes rebuild the preview, and
 * OnUnload tears down the content, channel and hosting session.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.PlainTextEditor;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp;
using DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.TextViewer;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedText;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Text;
using DorvaLin.Core.Framework.Data.Text.Content;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Tracks one attached text value at a time, plus its loaded content, which this view model
    /// owns and disposes.
    /// </summary>
    public class TextFieldViewModel : FieldViewModel<ITextValue>
    {
        /// <summary>
        /// Upper bound in pixels for the formatted preview; a reported height of 450 shows as 300
        /// and marks the content as clipped.
        /// </summary>
        private const int MAX_PREVIEW_HEIGHT = 300;
        private readonly IFeatureSet _featureSet;
        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly IWindowManager _windowManager;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ITimestampProvider _timestampProvider;
        private readonly IDialogManager _dialogManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly ICustomHtmlEditorProvider _customHtmlEditorProvider;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ICrossFilePicker _crossFilePicker;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        /// <summary>
        /// Value whose ContentChanged event is currently subscribed; Attach sets it and Detach
        /// clears it, and ShowAllButtonVisible depends on it.
        /// </summary>
        private ITextValue _attachedTextValue;
        /// <summary>
        /// Created on the first formatted preview and reused for later previews until OnUnload
        /// disposes it.
        /// </summary>
        private IWebHostingSession _webHostingSession;
        /// <summary>
        /// Loaded content of the current value; replacing it through UpdateContent disposes the
        /// previous instance.
        /// </summary>
        private ITextFieldContent _content;

        private Uri _previewUri;
        private IWebViewChannel _previewChannel;

        private int _formattedPreviewHeight;
        private bool _contentClipped;

        protected override bool EarlyAttachToContext
        {
            get { return true; }
        }

        public TextFieldDisplayType? DisplayType { get; private set; }

        /// <summary>
        /// While true, inline edits go to _cachedValue instead of the text value; a non-null
        /// _cachedValue then takes precedence in UnformattedText and emptiness checks.
        /// </summary>
        private bool _isEditingCachedValue;
        private string _cachedValue;

        /// <summary>
        /// Reads the cached inline edit when one exists; writes are dropped while no value is
        /// bound.
        /// </summary>
        public string UnformattedText
        {
            get { return GetUnformattedText(); }
            set
            {
                if (Value == null)
                {
                    return;
                }

                SetUnformattedText(value);
            }
        }

        public int? VisibleRows { get; private set; }

        /// <summary>
        /// Null when there is no value; a non-null limit is one condition for inline display.
        /// </summary>
        public int? MaxLength => Value?.MaxLength;

        /// <summary>
        /// Also treats a value as empty when the inline edit cache holds an empty string, even if
        /// the stored value has text.
        /// </summary>
        protected override bool IsEmptyValue(ITextValue value)
        {
            return base.IsEmptyValue(value) || GetValueIsEmpty(value);
        }

        /// <summary>
        /// Formatted values are editable only when the formatted editing feature is available;
        /// plain values need only the base and value flags.
        /// </summary>
        protected override bool IsEditable
        {
            get
            {
                return base.IsEditable &&
                    Value != null &&
                    Value.Editable &&
                    (!Value.Formatted || _featureSet.FormattedFieldEditing.IsAvailable);
            }
        }

        /// <summary>
        /// Serializes UpdatePreviewAsync so concurrent refreshes cannot both create a hosting
        /// session or interleave route changes.
        /// </summary>
        private readonly SemaphoreSlim _previewLock = new SemaphoreSlim(1);

        public TextFieldViewModel(IFeatureSet featureSet, IMainThreadDispatcher mainThreadDispatcher,
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory, IWindowManager windowManager,
            ICrossControlFactory crossControlFactory, ITimestampProvider timestampProvider,
            IDialogManager dialogManager, IPopupViewModelFactory popupViewModelFactory,
            ICustomHtmlEditorProvider customHtmlEditorProvider, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory,
            IStorageItemRepository storageItemRepository, ICrossFilePicker crossFilePicker,
            IImageManipulationService imageManipulationService,
            ISelectorPopupBuilderFactory selectorPopupBuilderFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _featureSet = featureSet;
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _windowManager = windowManager;
            _crossControlFactory = crossControlFactory;
            _timestampProvider = timestampProvider;
            _dialogManager = dialogManager;
            _popupViewModelFactory = popupViewModelFactory;
            _customHtmlEditorProvider = customHtmlEditorProvider;
            _storageItemRepository = storageItemRepository;
            _crossFilePicker = crossFilePicker;
            _imageManipulationService = imageManipulationService;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
            // Created once, so bindings always see the same command instance.
            ContentTapCommand = new AsyncCommand(OnContentTappedAsync);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Stays null when the definition is not a text field definition.
            VisibleRows = (Definition as ITextFieldWidgetDefinition)?.VisibleRows;
        }

        /// <summary>
        /// Swaps the field before disposing, so _content never points at a disposed object; passing
        /// the current instance is a no-op, which keeps content in use from being disposed.
        /// </summary>
        private void UpdateContent(ITextFieldContent content)
        {
            if (ReferenceEquals(_content, content))
            {
                return;
            }

            var oldContentAsIDisposable = _content;
            _content = content;
            oldContentAsIDisposable?.Dispose();
        }

        /// <summary>
        /// Loads content from the value lazily and caches it; later calls reuse it until
        /// UpdateContent(null) or a content change replaces it. Returns null when nothing is cached
        /// and there is no value.
        /// </summary>
        private async Task<ITextFieldContent> GetContentAsync()
        {
            if (_content == null && Value != null)
            {
                var content = await Value.GetContentAsync();
                UpdateContent(content);
            }

            return _content;
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // Attaching after the base load ensures Value reflects the loaded data before the
            // display type is computed.
            Attach(Value);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Only formatted values have a web preview to build.
            if (Value != null && Value.Formatted)
            {
                await UpdatePreviewAsync();

                // Called only after the preview has been hosted or refreshed.
                await NotifyDelayedValueInitializationAsync();
            }
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();

            if (Value != null && Value.Formatted)
            {
                // Dropping the cached content forces GetContentAsync to fetch fresh content from
                // the reloaded value.
                UpdateContent(null);
                await UpdatePreviewAsync();
            }
        }

        /// <summary>
        /// Detaches any previous value first. A null value leaves nothing attached and keeps the
        /// earlier DisplayType, because DisplayType is recomputed only when a non-null value is
        /// attached.
        /// </summary>
        private void Attach(ITextValue textValue)
        {
            if (_attachedTextValue != null)
            {
                Detach();
            }

            if (textValue == null)
            {
                return;
            }

            _attachedTextValue = textValue;

            DisplayType = DetermineDisplayType();

            textValue.ContentChanged += OnContentChanged;

            // Raised through the dispatcher because Attach also runs from async continuations,
            // such as after a field replacement.
            MainThreadDispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(ProblemMessage));
                OnPropertyChanged(nameof(ShowAllButtonCaption));
                OnPropertyChanged(nameof(ShowAllButtonVisible));
            });
        }

        private void Detach()
        {
            if (_attachedTextValue == null)
            {
                return;
            }

            // Disposes the loaded content along with unsubscribing, so content from an old value
            // is never reused.
            UpdateContent(null);

            _attachedTextValue.ContentChanged -= OnContentChanged;

            _attachedTextValue = null;
        }

        /// <summary>
        /// Example: a formatted value always gives FormattedPreview; a plain value with MaxLength
        /// 200 and timestamps disallowed gives PlainInline; the same value with timestamps allowed,
        /// or with no MaxLength, gives PlainPreview.
        /// </summary>
        private TextFieldDisplayType DetermineDisplayType()
        {
            if (Value.Formatted)
            {
                // hosting web content

                return TextFieldDisplayType.FormattedPreview;
            }
            if (MaxLength.HasValue && !Value.TimestampAllowed)
            {
                return TextFieldDisplayType.PlainInline;
            }
            return TextFieldDisplayType.PlainPreview;
        }

        /// <summary>
        /// The event handler is synchronous, so the async work runs fire-and-forget.
        /// </summary>
        private void OnContentChanged(object sender, TextValueContentChangedEventArgs eventArgs)
        {
            OnContentChangedAsync(eventArgs).Forget();
        }

        /// <summary>
        /// The content carried by the event replaces the cached content even for plain values; only
        /// formatted values also refresh the web preview.
        /// </summary>
        private async Task OnContentChangedAsync(TextValueContentChangedEventArgs eventArgs)
        {
            var content = await eventArgs.GetNewContentAsync();
            UpdateContent(content);

            if (Value != null && Value.Formatted)
            {
                await UpdatePreviewAsync();
            }
        }

        protected override void OnFieldInputStateChanged()
        {
            base.OnFieldInputStateChanged();

            OnPropertyChanged(nameof(ShowAllButtonCaption));
            OnPropertyChanged(nameof(ShowAllButtonVisible));
        }

        protected override void OnFieldReplaced()
        {
            base.OnFieldReplaced();

            UpdateContentOnFieldReplacedAsync().Forget();
        }

        /// <summary>
        /// Re-attaches to whatever value the replaced field now holds. With no value, the existing
        /// content route is removed so the preview stops serving the old text; plain values need no
        /// preview work.
        /// </summary>
        private async Task UpdateContentOnFieldReplacedAsync()
        {
            var value = Value;
            Attach(value);

            if (value == null)
            {
                if (PreviewHostingSessionInitialized())
                {
                    ClearHostedPreviewTextContent();
                }

                return;
            }

            if (!value.Formatted)
            {
                return;
            }

            await UpdatePreviewAsync();
        }

        public string ProblemMessage => GetProblemMessage();

        public MessageBlockLevel ProblemMessageLevel => MessageBlockLevel.Information;

        /// <summary>
        /// Maps the value's problem to text that depends on the form mode. NoEditRights yields
        /// nothing in read mode, and NoConnection gives the same text in both modes. No problem, or
        /// an unlisted one, yields an empty string.
        /// </summary>
        private string GetProblemMessage()
        {
            var problem = Value?.Problem;
            if (problem.HasValue)
            {
                switch (problem.Value)
                {
                    case TextFieldProblem.FailedParsingContent:
                    case TextFieldProblem.UnsupportedConfiguration:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditLoadingFailed
                            : Strings.TextFieldProblemMessageReadLoadingFailed;
                    case TextFieldProblem.UnsupportedFormat:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditUnsupportedFormat
                            : Strings.TextFieldProblemMessageReadUnsupportedFormat;
                    case TextFieldProblem.NoReadRights:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditNoRights
                            : Strings.TextFieldProblemMessageReadNoRights;
                    case TextFieldProblem.NoEditRights:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditNoRights
                            : string.Empty;
                    case TextFieldProblem.FailedLoadingContentFromServer:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditFailedLoadingContentFromServer
                            : Strings.TextFieldProblemMessageReadFailedLoadingContentFromServer;
                    case TextFieldProblem.NoConnection:
                        return Strings.FormattedTextFieldNoConnectionErrorMessage;
                    case TextFieldProblem.MissingFormattedContentServerSupport:
                        return Mode == FormState.Edit
                            ? Strings.TextFieldProblemMessageEditMissingFormattedContentServerSupport
                            : Strings.TextFieldProblemMessageReadMissingFormattedContentServerSupport;
                }
            }
            return string.Empty;
        }

        public Uri PreviewUri
        {
            get { return _previewUri; }
            set
            {
                _previewUri = value;
                OnPropertyChanged(nameof(PreviewUri));
            }
        }

        public IWebViewChannel PreviewChannel
        {
            get { return _previewChannel; }
            set
            {
                _previewChannel = value;
                OnPropertyChanged(nameof(PreviewChannel));
            }
        }

        public int FormattedPreviewHeight
        {
            get { return _formattedPreviewHeight; }
            set
            {
                _formattedPreviewHeight = value;
                OnPropertyChanged(nameof(FormattedPreviewHeight));
            }
        }

        /// <summary>
        /// Notifies only on an actual change, since height reports may repeat the same clipping
        /// state.
        /// </summary>
        public bool ContentClipped
        {
            get { return _contentClipped; }
            set
            {
                if (_contentClipped == value)
                {
                    return;
                }

                _contentClipped = value;
                OnPropertyChanged(nameof(ContentClipped));
            }
        }

        /// <summary>
        /// Starts progress before waiting on the lock, so queued refreshes also count as busy. The
        /// finally block releases the lock and finishes progress even if loading or hosting throws.
        /// Without content, nothing is hosted, but the value change notifications are still raised.
        /// </summary>
        private async Task UpdatePreviewAsync()
        {
            OwnerForm?.ProgressTracker?.Start();

            await _previewLock.WaitAsync();

            try
            {
                var content = await GetContentAsync();
                if (content != null)
                {
                    // An existing session and channel are reused; only the content route is
                    // swapped.
                    if (PreviewHostingSessionInitialized())
                    {
                        ReplaceHostedPreviewTextContent(content);
                    }
                    else
                    {
                        await HostPreviewTextContentAsync(content);
                    }
                }
            }
            finally
            {
                _previewLock.Release();

                OwnerForm?.ProgressTracker?.Finish();
            }

            MainThreadDispatcher.Invoke(() =>
            {
                CheckHasValueChanged();
                OnValueChanged();
            });
        }

        /// <summary>
        /// Unregisters before registering, so exactly one handler serves the "content" path; the
        /// PreviewUri notification is raised even though the URI itself stays the same.
        /// </summary>
        private void ReplaceHostedPreviewTextContent(ITextFieldContent content)
        {
            MainThreadDispatcher.Invoke(() =>
            {
                _webHostingSession.UnregisterHandlers("GET", WebPath.FromPathSegments("content"));

                _webHostingSession.RegisterHandler("GET", WebPath.FromPathSegments("content"), WebDynamicRouteType.ExactAndSubPaths, new TextContentWebRequestHandler(content.Folder));
                OnPropertyChanged(nameof(PreviewUri));
            });
        }

        /// <summary>
        /// Leaves the session and channel alive, so a later value can be hosted again through
        /// ReplaceHostedPreviewTextContent.
        /// </summary>
        private void ClearHostedPreviewTextContent()
        {
            MainThreadDispatcher.Invoke(() =>
            {
                _webHostingSession.UnregisterHandlers("GET", WebPath.FromPathSegments("content"));

                OnPropertyChanged(nameof(PreviewUri));
            });
        }

        /// <summary>
        /// Builds the session and a bridged channel targeting this view model. The channel maps
        /// "common" to embedded resources from the assembly that defines ITextContentFolder, and
        /// the root to this type's formatted text resources. It then serves the content folder
        /// under "content". PreviewChannel and PreviewUri are set last, on the main thread, and
        /// from then on PreviewHostingSessionInitialized reports true.
        /// </summary>
        private async Task HostPreviewTextContentAsync(ITextFieldContent content)
        {
            _webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();

            var channel = _webViewChannelBuilderFactory.CreateBridged(this)
                .AttachedToHostingSession(_webHostingSession)
                .WithProgressTracker(OwnerForm?.ProgressTracker)
                .Build();

            _webHostingSession.MapFolder(WebPath.FromPathSegments("common"), 
                new ResourceFolderWebRequestHandler(typeof(ITextContentFolder).GetTypeInfo().Assembly, "Data.Text.WebContent"));
            _webHostingSession.MapFolder(WebPath.Root,
                new ResourceFolderWebRequestHandler(GetType(), "FormattedText/WebContent"));

            _webHostingSession.RegisterHandler("GET", WebPath.FromPathSegments("content"), WebDynamicRouteType.ExactAndSubPaths,
                new TextContentWebRequestHandler(content.Folder));

            MainThreadDispatcher.Invoke(() =>
            {
                PreviewChannel = channel;
                PreviewUri = _webHostingSession.ComposeUri(WebPath.FromRelativePath("index.html"));
            });
        }

        /// <summary>
        /// Clamps the reported height to the range 0 to 300. Example: 120 stays 120 and is not
        /// clipped; 450 becomes 300 and is clipped; -5 becomes 0 and is not clipped.
        /// </summary>
        [HandlesWebInvocation("heightChanged")]
        public void Handle_HeightChanged(int height)
        {
            MainThreadDispatcher.Invoke(() =>
            {
                FormattedPreviewHeight = Math.Max(Math.Min(height, MAX_PREVIEW_HEIGHT), 0);
                ContentClipped = height > MAX_PREVIEW_HEIGHT;
            });
        }

        /// <summary>
        /// Accepted from the web page without any action.
        /// </summary>
        [HandlesWebInvocation("contentLoaded")]
        public void Handle_ContentLoaded()
        {
        }

        /// <summary>
        /// Accepted from the web page without any action; problem text comes from the value
        /// instead.
        /// </summary>
        [HandlesWebInvocation("contentLoadingFailed")]
        public void Handle_ContentLoadingFailed()
        {
        }

        /// <summary>
        /// Both parts are required, since the session is assigned before the channel during
        /// hosting.
        /// </summary>
        private bool PreviewHostingSessionInitialized()
        {
            return _webHostingSession != null && PreviewChannel != null;
        }

        public IAsyncCommand ContentTapCommand { get; }

        /// <summary>
        /// The edit-oriented caption appears only in edit mode with an editable input state,
        /// matching when a tap opens an editor.
        /// </summary>
        public string ShowAllButtonCaption
        {
            get
            {
                return (Mode != FormState.Edit || InputState != FieldInputState.Editable)
                    ? Strings.TextFieldShowAllButtonCaption
                    : Strings.TextFieldShowAllAndEditButtonCaption;
            }
        }

        public bool ShowAllButtonVisible => _attachedTextValue != null;

        /// <summary>
        /// Inline display and missing values ignore taps. Read mode or a non-editable field opens a
        /// viewer, which shows the problem text as a warning when there is one. Otherwise an
        /// editing folder is created, and a null folder cancels the tap. The HTML editor is used
        /// only for formatted previews whose content allows formatting, and all other cases use the
        /// plain editor with the value's length limit.
        /// </summary>
        private async Task OnContentTappedAsync()
        {
            if (Value == null || DisplayType == TextFieldDisplayType.PlainInline)
            {
                return;
            }

            var content = await GetContentAsync();

            if (content == null)
            {
                return;
            }

            if (Mode != FormState.Edit || InputState != FieldInputState.Editable)
            {
                var viewerPage = new TextContentViewerPage(_webViewChannelBuilderFactory, _webHostingSessionFactory,
                        _crossControlFactory, content.Folder)
                    .WithTitle(GetFieldCaption());

                if (!string.IsNullOrEmpty(ProblemMessage))
                {
                    viewerPage.WithWarningMessage(ProblemMessage);
                }

                _windowManager.ShowPopup(_popupViewModelFactory.CreateFromPage(viewerPage));
            }
            else
            {
                var editingFolder = await content.CreateEditingFolderAsync();

                if (editingFolder == null)
                {
                    return;
                }

                // Signals editing start before the popup opens. For these popup displays,
                // OnEditingStarted does not touch the inline cache.
                EditingStartedCommand?.Execute(null);

                if (DisplayType == TextFieldDisplayType.FormattedPreview && !content.FormattingDisabled)
                {
                    var editorPage = new HtmlEditorPage(_webViewChannelBuilderFactory, _webHostingSessionFactory,
                        _timestampProvider, _crossControlFactory, _dialogManager, editingFolder,
                        _customHtmlEditorProvider, MainThreadDispatcher, _storageItemRepository, _crossFilePicker,
                        _imageManipulationService, _selectorPopupBuilderFactory, _featureSet)
                        .WithTitle(GetFieldCaption())
                        .WithTextProcessingOptions(CreateTextProcessingOptions())
                        .OnContentSaved(async () => { await OnContentSavedAsync(content, editingFolder); })
                        .OnCancel(OnCancel);

                    _windowManager.ShowPopup(_popupViewModelFactory.CreateFromPage(editorPage));
                }
                else
                {
                    var editorPage = new PlainTextEditorPage(_webViewChannelBuilderFactory,
                        _webHostingSessionFactory, _timestampProvider, _crossControlFactory, _dialogManager,
                        editingFolder, MainThreadDispatcher, _storageItemRepository)
                        .WithTitle(GetFieldCaption())
                        .WithTextProcessingOptions(CreateTextProcessingOptions())
                        .WithMaxLength(Value.MaxLength)
                        .OnContentSaved(async () => { await OnContentSavedAsync(content, editingFolder); })
                        .OnCancel(OnCancel);

                    _windowManager.ShowPopup(_popupViewModelFactory.CreateFromPage(editorPage));
                }
            }
        }

        /// <summary>
        /// Enables timestamp insertion in editors only when the value allows timestamps.
        /// </summary>
        private TextProcessingOptions CreateTextProcessingOptions()
        {
            return Value.TimestampAllowed ? TextProcessingOptions.InsertTimestamp : TextProcessingOptions.None;
        }

        private void OnCancel()
        {
            EditingFinishedCommand?.Execute(null);
        }

        /// <summary>
        /// Applies the edited folder to the content and then stores the content on the value.
        /// EditingFinishedCommand runs only when both succeed, while progress is finished either
        /// way.
        /// </summary>
        private async Task OnContentSavedAsync(ITextFieldContent fieldContent, IEditingTextContentFolder contentFolder)
        {
            OwnerForm?.ProgressTracker?.Start();

            try
            {
                await fieldContent.ApplyEditingFolderAsync(contentFolder);
                await Value.SetContentAsync(fieldContent);

                EditingFinishedCommand?.Execute(null);
            }
            finally
            {
                OwnerForm?.ProgressTracker?.Finish();
            }
        }

        /// <summary>
        /// Each access creates a new command instance around the same handler.
        /// </summary>
        public ICommand EditingStartedCommand => new SimpleCommand(OnEditingStarted);

        public ICommand EditingFinishedCommand => new SimpleCommand(OnEditingFinished);

        /// <summary>
        /// A cached inline edit decides emptiness: a cached "" counts as empty regardless of the
        /// stored value.
        /// </summary>
        private bool GetValueIsEmpty(ITextValue value)
        {
            if (_cachedValue != null)
                return string.IsNullOrEmpty(_cachedValue);

            return !value.HasValue;
        }

        private string GetUnformattedText()
        {
            if (_cachedValue != null)
                return _cachedValue;

            return Value?.UnformattedText ?? string.Empty;
        }

        /// <summary>
        /// In caching mode, input equal to the stored text is ignored while nothing is cached yet;
        /// otherwise the input is cached, with null stored as "". Outside caching mode, the text is
        /// written to the value and a change in HasValue is checked.
        /// </summary>
        private void SetUnformattedText(string value)
        {
            if (_isEditingCachedValue)
            {
                if (_cachedValue == null && string.Equals(Value.UnformattedText, value))
                {
                    return;
                }

                _cachedValue = value ?? string.Empty;
                OnPropertyChanged(nameof(UnformattedText));
                OnPropertyChanged(nameof(HasValue));
            }
            else
            {
                Value.UnformattedText = value ?? string.Empty;
                OnPropertyChanged(nameof(UnformattedText));
                CheckHasValueChanged();
            }
        }

        /// <summary>
        /// Caching applies only to inline display; popup editors write through their own save path.
        /// </summary>
        private void OnEditingStarted()
        {
            if (DisplayType != TextFieldDisplayType.PlainInline)
            {
                return;
            }

            _isEditingCachedValue = true;
        }

        /// <summary>
        /// The flag is cleared before the cached text is assigned, so the setter writes it to the
        /// value instead of back into the cache. The cache is then emptied. If no value is bound at
        /// that point, the setter ignores the text.
        /// </summary>
        private void OnEditingFinished()
        {
            if (DisplayType != TextFieldDisplayType.PlainInline)
            {
                return;
            }

            _isEditingCachedValue = false;

            if (_cachedValue != null)
            {
                UnformattedText = _cachedValue;
            }

            _cachedValue = null;
        }

        /// <summary>
        /// Raises changes for every property derived from the value, since any of them may differ
        /// after a value change.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            OnPropertyChanged(nameof(UnformattedText));
            OnPropertyChanged(nameof(ProblemMessage));
            OnPropertyChanged(nameof(ShowAllButtonCaption));
            OnPropertyChanged(nameof(ShowAllButtonVisible));
            OnPropertyChanged(nameof(InputState));
        }

        /// <summary>
        /// Detach runs first so the content is disposed and unsubscribed. The channel and session
        /// are then disposed and nulled, which makes PreviewHostingSessionInitialized false.
        /// </summary>
        public override void OnUnload()
        {
            Detach();

            PreviewChannel?.Dispose();
            PreviewChannel = null;

            _webHostingSession?.Dispose();
            _webHostingSession = null;

            base.OnUnload();
        }
    }
}

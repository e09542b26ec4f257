/*
 * Edits an HTML string in a rich text editor page running inside a JavaScript-enabled WebView. The
 * constructor builds the web view and wraps it in a message-block container. That container
 * replaces the value container's normal value display, and the constructor then loads an
 * initializer page read from the app's assets. Page start and finish are reported through commands
 * on a nested WebViewClient. Editor callbacks go through a JavaScript interface object, which
 * holds the commands that the three bound properties forward to it. The view model gets the web
 * view's content object in SetBindings instead of through a value binding.
 */
using System.IO;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Interop;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(FormattedTextFieldEditViewModel), DSL.Model.Form.FormState.Edit, Framework.Form.FormStyle.Default)]
    public sealed class FormattedTextFieldEditView : BaseDirectlyEditableFieldEditView<string, FormattedTextFieldEditViewModel>
    {
        #region Fields

        /// <summary>
        /// Registered with the web view in InitWebView. The command setters forward to it only when
        /// it is non-null.
        /// </summary>
        private HtmlEditorJavaScriptCommunication _htmlEditorJavaScriptCommunication;
        /// <summary>
        /// Path relative to the assets root; GetCkInitializer reads the whole file.
        /// </summary>
        private const string CKEDITOR_INITIALIZER_HTML_PATH = "ckeditor5/CKEditorInitializer.html";
        /// <summary>
        /// Base URL for the loaded HTML, so relative paths in the initializer page resolve inside
        /// the app's asset folder.
        /// </summary>
        private const string ASSETS_FOLDER_URL = "file:///android_asset/";
        private WebView _valueWebView;
        private OverrideUrlLoadingWebViewClient _webViewClient;
        /// <summary>
        /// Wraps the web view and is handed to the view model in SetBindings.
        /// </summary>
        private IHtmlFrameContent _content;

        private FormattedTextFieldMessageBlockView _containerWithMessageBlockView;

        #endregion

        #region Commands

        private ICommand _onHtmlEditorInstanceReadyCommand;

        public ICommand OnHtmlEditorInstanceReadyCommand
        {
            get => _onHtmlEditorInstanceReadyCommand;
            set
            {
                _onHtmlEditorInstanceReadyCommand = value;
                // InitWebView runs in the constructor, so by the time any binding sets this
                // property the interface object exists and the command is forwarded at once.
                if (_htmlEditorJavaScriptCommunication != null)
                {
                    _htmlEditorJavaScriptCommunication.HtmlEditorInstanceReadyCommand =
                        OnHtmlEditorInstanceReadyCommand;
                }
            }
        }

        private ICommand _onHtmlEditorSetDataCompletedCommand;

        public ICommand OnHtmlEditorSetDataCompletedCommand
        {
            get => _onHtmlEditorSetDataCompletedCommand;
            set
            {
                // Stored and forwarded the same way as the instance-ready command.
                _onHtmlEditorSetDataCompletedCommand = value;
                if (_htmlEditorJavaScriptCommunication != null)
                {
                    _htmlEditorJavaScriptCommunication.SetDataCompletedCommand =
                        OnHtmlEditorSetDataCompletedCommand;
                }
            }
        }

        private ICommand _onHtmlEditorTimestampButtonTappedCommand;

        public ICommand OnHtmlEditorTimestampButtonTappedCommand
        {
            get => _onHtmlEditorTimestampButtonTappedCommand;
            set
            {
                // Stored and forwarded the same way as the instance-ready command.
                _onHtmlEditorTimestampButtonTappedCommand = value;
                if (_htmlEditorJavaScriptCommunication != null)
                {
                    _htmlEditorJavaScriptCommunication.TimestampButtonTappedCommand =
                        OnHtmlEditorTimestampButtonTappedCommand;
                }
            }
        }

        #endregion

        #region WebView class

        /// <summary>
        /// Web view that keeps parent views from taking over its touch gestures and swallows
        /// touches while the field is disabled.
        /// </summary>
        class OverrideOnTouchEventWebView : WebView
        {
            private readonly FormattedTextFieldEditView _formattedTextFieldEditView;

            public OverrideOnTouchEventWebView(Context context, FormattedTextFieldEditView formattedTextFieldEditView)
                : base(context)
            {
                _formattedTextFieldEditView = formattedTextFieldEditView;
            }

            public override bool OnTouchEvent(MotionEvent e)
            {
                // Asks every ancestor not to intercept this gesture, so a scrolling parent does
                // not take drags meant for the editor.
                RequestDisallowInterceptTouchEvent(true);
                // When the field is disabled, returns true without calling the base, so the event
                // is consumed and never reaches the page. When enabled, the base result is
                // returned.
                return !_formattedTextFieldEditView.Enabled || base.OnTouchEvent(e);
            }
        }
        
        /// <summary>
        /// Reports page load start and finish to the view model through two bound commands.
        /// </summary>
        class OverrideUrlLoadingWebViewClient : WebViewClient
        {
            private readonly IHtmlFrameContent _content;

            public OverrideUrlLoadingWebViewClient(IHtmlFrameContent content)
            {
                _content = content;
            }

            public ICommand OnLoadingStartedCommand { get; set; }

            public ICommand OnLoadingFinishedCommand { get; set; }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                // Runs after the base handler with a null parameter, and is skipped when no
                // command is bound.
                OnLoadingStartedCommand?.Execute(null);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                OnLoadingFinishedCommand?.Execute(null);
            }
        }

        #endregion

        public FormattedTextFieldEditView(Context context)
            : base(context)
        {
            ValueLabelContainerView.ShouldRequestFocusOnActionButtonFired = true;
            // The web view and the container must both exist before AddView. The editor page is
            // loaded last, once the web view is in place as the custom value presenter.
            InitWebView();
            InitContainerView();
            _containerWithMessageBlockView.AddView(_valueWebView);
            ValueLabelContainerView.AddCustomValuePresenter(_containerWithMessageBlockView, true);
            ValueLabelContainerView.ShowCustomValuePresenter = true;
            LoadHtmlEditorToWebView();
        }

        private void InitWebView()
        {
            // Keeps a repeated call from replacing the web view, its client and the interface
            // object.
            if (_valueWebView != null)
            {
                return;
            }
            
            // JavaScript must be on for the editor page to run and for scripts to reach the
            // interface object.
            _valueWebView = new OverrideOnTouchEventWebView(Context, this)
            {
                Focusable = true,
                Settings =
                {
                    JavaScriptEnabled = true
                },
            };

            _content = new DorvaLin.Android.Core.Views.Widget.Embedded.HtmlFrameContent(_valueWebView);
            _webViewClient = new OverrideUrlLoadingWebViewClient(_content);
            _valueWebView.SetWebViewClient(_webViewClient);
            _valueWebView.SetWebChromeClient(new WebChromeClient());
            _htmlEditorJavaScriptCommunication = new HtmlEditorJavaScriptCommunication();

            // Scripts see the object under the class name itself, so renaming the class changes
            // the name the page must use.
            _valueWebView.AddJavascriptInterface(_htmlEditorJavaScriptCommunication,
                nameof(HtmlEditorJavaScriptCommunication));

            // Height in pixels comes from a dimension resource; the width fills the parent.
            var height = Resources.GetDimensionPixelSize(Resource.Dimension.FieldWidgetFormattedTextEditorHeight);
            _valueWebView.LayoutParameters =
                new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
        }

        private void InitContainerView()
        {
            _containerWithMessageBlockView = new FormattedTextFieldMessageBlockView(Context);
        }

        public override void SetBindings(WidgetViewModel viewModel)
        {
            // Base bindings run first. The cast throws for any other view-model type. Then the
            // view model gets the content object, and the container is bound to the message-block
            // view model.
            base.SetBindings(viewModel);

            var textViewModel = (FormattedTextFieldEditViewModel) viewModel;
            
            textViewModel.Content = _content;
            _containerWithMessageBlockView.SetBindings(textViewModel.MessageBlockViewModel);
        }

        /// <summary>
        /// Left empty so no value binding is added. The view model works with the content object
        /// set in SetBindings instead.
        /// </summary>
        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, FormattedTextFieldEditViewModel> set)
        {
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, FormattedTextFieldEditViewModel> set)
        {
            base.AdditionalBindings(set);

            RichEditorBindings(set);
        }

        private void RichEditorBindings(MvxFluentBindingDescriptionSet<BaseFieldView, FormattedTextFieldEditViewModel> set)
        {
            // The load commands bind to the nested client rather than the web view. The three
            // editor commands bind to this view's properties, which forward them to the interface
            // object.
            set.Bind(_webViewClient).For(view => view.OnLoadingStartedCommand).To(vm => vm.OnLoadingStartedCommand);
            set.Bind(_webViewClient).For(view => view.OnLoadingFinishedCommand).To(vm => vm.OnLoadingFinishedCommand);
            set.Bind(this).For(view => view.OnHtmlEditorInstanceReadyCommand).To(vm => vm.OnHtmlEditorInstanceReadyCommand).OneWay();
            set.Bind(this).For(view => view.OnHtmlEditorSetDataCompletedCommand).To(vm => vm.OnHtmlEditorSetDataCompletedCommand).OneWay();
            set.Bind(this).For(view => view.OnHtmlEditorTimestampButtonTappedCommand).To(vm => vm.OnHtmlEditorTimestampButtonTappedCommand).OneWay();
        }

        #region Load HtmlEditor

        private void LoadHtmlEditorToWebView()
        {
            // Loads the initializer text as HTML, with the asset folder as base URL and no history
            // URL.
            _valueWebView.LoadDataWithBaseURL(ASSETS_FOLDER_URL, GetCkInitializer(), "text/html", "utf-8", null);
        }

        private string GetCkInitializer()
        {
            string ckEditorInit;
            // Disposing the reader closes the asset stream. A missing asset makes Open throw,
            // which fails the constructor.
            using (var reader = new StreamReader(Context.Assets.Open(CKEDITOR_INITIALIZER_HTML_PATH)))
            {
                ckEditorInit = reader.ReadToEnd();
            }

            return ckEditorInit;
        }
        #endregion
    }
}

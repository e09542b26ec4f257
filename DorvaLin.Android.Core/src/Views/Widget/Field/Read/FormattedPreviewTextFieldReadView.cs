/*
 * Shows a text field as a formatted preview inside a web view control, cut to a height set by the
 * view model. An overlay above the preview catches taps and, when the content is clipped, shows a
 * background drawable over it. A "show all" button runs the same tap command as the overlay, and
 * an optional problem message shows below. The view's own FormattedPreviewHeight and
 * ContentClipped properties are binding targets. Their setters apply each change to the web view's
 * layout or to the overlay background.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Android.Core.Views.Controls.Web;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    /// <summary>
    /// View that presents value of field <see cref="TextFieldViewModel"/>
    /// as formatted text preview.
    /// </summary>
    /// <seealso cref="BaseFieldReadView{TViewModel}"/>
    public sealed class FormattedPreviewTextFieldReadView : BaseFieldReadView<TextFieldViewModel>
    {
        /// <summary>
        /// Hosts the preview; it loads the PreviewUri over the PreviewChannel given by the view
        /// model.
        /// </summary>
        private readonly WebViewControl _webViewControl;
        /// <summary>
        /// Sits over the preview to take taps and to carry the clipped-content background.
        /// </summary>
        private readonly View _overlayView;
        private readonly MessageControl _messageControl;
        private readonly TextView _showAllButton;

        /// <summary>
        /// Stored in points and converted to pixels only when applied to the web view's layout.
        /// </summary>
        private int _formattedPreviewHeight;
        /// <summary>
        /// When true, the overlay gets its drawable background; when false, it is transparent.
        /// </summary>
        private bool _contentClipped;

        protected override int ValuePresenterLayoutId
        {
            get { return Resource.Layout.Widget_Field_Read_Presenter_FormattedPreviewText; }
        }

        protected override bool ValuePresenterInline
        {
            get { return true; }
        }

        /// <summary>
        /// Only a main value child is named here, with no decoration child as in BooleanFieldView.
        /// </summary>
        protected override int? ValuePresenterMainValueChildViewId
        {
            get { return Resource.Id.textFieldWidgetValue; }
        }

        protected override FieldValueColoring ValueColoring
        {
            // Bar colouring is used here; the other read views colour their value through its
            // background.
            get { return FieldValueColoring.Bar; }
        }

        public int FormattedPreviewHeight
        {
            get { return _formattedPreviewHeight; }
            // Every assignment, including a repeated value, replaces the web view's layout
            // parameters.
            set
            {
                _formattedPreviewHeight = value;
                UpdatePreviewHeight();
            }
        }

        public bool ContentClipped
        {
            get { return _contentClipped; }
            // Every assignment reapplies the overlay background.
            set
            {
                _contentClipped = value;
                UpdateOverlayBackground();
            }
        }

        protected override int IconVerticalOffset
        {
            get { return -1; }
        }
        
        public FormattedPreviewTextFieldReadView(Context context)
            : base(context)
        {
            // All four lookups run after the base constructor and depend on the presenter layout's
            // child views already being present.
            _webViewControl = FindViewById<WebViewControl>(Resource.Id.textFieldWidgetWebView);
            _overlayView = FindViewById(Resource.Id.textFieldWidgetOverlayView);
            _messageControl = FindViewById<MessageControl>(Resource.Id.textFieldWidgetProblemMessage);
            _showAllButton = FindViewById<TextView>(Resource.Id.textFieldWidgetShowAllButton);
        }

        protected override void ValueBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // Binding to this view's own properties routes changes through their setters, which
            // resize the preview and restyle the overlay.
            set.Bind(this).For(view => view.FormattedPreviewHeight).To(vm => vm.FormattedPreviewHeight).OneWay();
            set.Bind(this).For(view => view.ContentClipped).To(vm => vm.ContentClipped).OneWay();
            set.Bind(_webViewControl).For(view => view.Channel).To(vm => vm.PreviewChannel).OneWay();
            set.Bind(_webViewControl).For(view => view.Uri).To(vm => vm.PreviewUri).OneWay();
            // The overlay and the show-all button are both bound to ContentTapCommand, so a tap on
            // either runs the same action.
            set.Bind(_overlayView).For("Click").To(vm => vm.ContentTapCommand).OneWay();
        }

        protected override void AdditionalBindings(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // The base bindings are kept and the ones below are added after them.
            base.AdditionalBindings(set);
            
            // The "VisibilityString" converter turns the ProblemMessage string into the message
            // control's visibility.
            set.Bind(_messageControl).For(view => view.Visibility)
                .To(vm => vm.ProblemMessage).WithConversion("VisibilityString").OneWay();
            set.Bind(_messageControl).For(view => view.Message).To(vm => vm.ProblemMessage).OneWay();
            set.Bind(_messageControl).For(view => view.Level).To(vm => vm.ProblemMessageLevel).OneWay();
            set.Bind(_showAllButton).For(view => view.Text).To(vm => vm.ShowAllButtonCaption).OneWay();
            set.Bind(_showAllButton).For("Click").To(vm => vm.ContentTapCommand).OneWay();
            // Whether the button shows depends only on ShowAllButtonVisible, apart from
            // ContentClipped.
            set.Bind(_showAllButton).For(view => view.Visibility)
                .To(vm => vm.ShowAllButtonVisible).WithConversion("Visibility").OneWay();
            set.Bind(_messageControl).For(view => view.Level).To(vm => vm.ProblemMessageLevel).OneWay();
        }
        
        protected override void ValueAccessibilityBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // The preview and the button get the suffixes "_preview" and "_show_all", so each has
            // its own description.
            set.Bind(_webViewControl).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_preview").OneWay();
            set.Bind(_showAllButton).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_show_all").OneWay();
        }

        private void UpdatePreviewHeight()
        {
            // The width fills the parent, and the height is FormattedPreviewHeight converted from
            // points to pixels for the current Context.
            _webViewControl.LayoutParameters = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                Context.ConvertPointsToPixels(FormattedPreviewHeight));
        }

        private void UpdateOverlayBackground()
        {
            // In both branches the overlay stays in place and clickable; only its look changes.
            if (ContentClipped)
            {
                _overlayView.SetBackgroundResource(Resource.Drawable.Widget_Field_TextField_OverlayBackground);
            }
            else
            {
                // Transparent leaves the preview fully visible when nothing is clipped.
                _overlayView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }
    }
}

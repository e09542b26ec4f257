/*
 * Base for text field views in edit mode. It inflates a shared frame with a caption, an overlay
 * caption, a problem message, a sublabel and a "show all" button, and subclasses supply the
 * content view and its bindings. SetBindings binds view-model values one way onto the properties
 * below. Each property setter recomputes the caption visibility, the state colour or the overlay
 * background.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public abstract class TextFieldEditView: ConstraintLayout, IBindingOwnerWidgetView
    {
        private TextView _captionView, _overlayCaptionView;
        private MessageControl _messageControl;

        private LinearLayout _contentContainer;
        private View _overlayView;
        private InputLineView _inputLineView;

        private SublabelView _sublabelView;
        private TextView _showAllButton;
        
        private bool _hasValue, _captionVisible;
        private FieldState _fieldState;
        private FieldInputState _inputState;

        private bool _contentClipped;
        
        /// <summary>
        /// GetContentView runs during base construction, before any derived constructor body, so
        /// overrides must not rely on state set there.
        /// </summary>
        protected TextFieldEditView(Context context): base(context)
        {
            Initialize();
        }

        protected abstract View GetContentView();
        protected abstract void SetContentBindings(MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set);

        /// <summary>
        /// Fills the parent's width and wraps its own height, then inflates the frame into this
        /// view. After that it looks up the children that SetBindings and the update methods use. A
        /// null content view is allowed and leaves the container empty.
        /// </summary>
        private void Initialize()
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Inflate(Context, Resource.Layout.Widget_Field_TextFieldBase_Edit, this);

            _captionView = FindViewById<TextView>(Resource.Id.caption);
            _messageControl = FindViewById<MessageControl>(Resource.Id.problemMessage);
            _overlayCaptionView = FindViewById<TextView>(Resource.Id.overlayCaption);
            
            _contentContainer = FindViewById<LinearLayout>(Resource.Id.contentContainer);
            _overlayView = FindViewById<View>(Resource.Id.overlayView);
            _inputLineView = FindViewById<InputLineView>(Resource.Id.inputLine);
            
            _sublabelView = FindViewById<SublabelView>(Resource.Id.sublabel);
            _showAllButton = FindViewById<TextView>(Resource.Id.showAllButton);
            
            View contentView = GetContentView();
            if (contentView != null)
            {
                _contentContainer.AddView(contentView, new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            }
        }

        /// <summary>
        /// All bindings, including those from SetContentBindings and SetAccessibilityBindings, go
        /// into one set. Apply runs last, so subclass additions are applied with the base ones.
        /// </summary>
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);
            MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set = this.CreateBindingSet<TextFieldEditView, TextFieldViewModel>();
            
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For(view => view.HasValue).To(vm => vm.HasValue).OneWay();
            set.Bind(this).For(view => view.CaptionVisible).To(vm => vm.IsCaptionVisible).OneWay();
            set.Bind(this).For(view => view.FieldState).To(vm => vm.FieldState).OneWay();
            set.Bind(this).For(view => view.InputState).To(vm => vm.InputState).OneWay();
            set.Bind(this).For(view => view.ContentClipped).To(vm => vm.ContentClipped).OneWay();
            
            set.Bind(_captionView).For(view => view.Text).To(vm => vm.Title).OneWay();
            
            // The message's visibility and its text both come from ProblemMessage; only the
            // converter differs.
            set.Bind(_messageControl).For(view => view.Visibility).To(vm => vm.ProblemMessage).WithConversion("VisibilityString").OneWay();
            set.Bind(_messageControl).For(view => view.Message).To(vm => vm.ProblemMessage).OneWay();
            set.Bind(_messageControl).For(view => view.Level).To(vm => vm.ProblemMessageLevel).OneWay();
            
            set.Bind(_overlayCaptionView).For(view => view.Text).To(vm => vm.Title).OneWay();
            // The overlay and the "show all" button both run ContentTapCommand, so a tap anywhere
            // on the overlay acts like the button.
            set.Bind(_overlayView).For("Click").To(vm => vm.ContentTapCommand).OneWay();
            set.Bind(_inputLineView).For(view => view.FieldState).To(vm => vm.FieldState).OneWay();
            
            set.Bind(_sublabelView).For(view => view.Text).To(vm => vm.SublabelText).OneWay();
            // The icon is bound by property name, because DrawableName is reached through a name
            // string and not a typed expression.
            set.Bind(_sublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneWay();
            set.Bind(_sublabelView).For(view => view.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
            
            set.Bind(_showAllButton).For(view => view.Text).To(vm => vm.ShowAllButtonCaption).OneWay();
            set.Bind(_showAllButton).For("Click").To(vm => vm.ContentTapCommand).OneWay();
            set.Bind(_showAllButton).For(view => view.Visibility).To(vm => vm.ShowAllButtonVisible).WithConversion("Visibility").OneWay();
            
            SetContentBindings(set);
            SetAccessibilityBindings(set);
            
            set.Apply();
        }

        /// <summary>
        /// Virtual so subclasses can add or replace descriptions; each one is built from
        /// AccessibilityId with a suffix passed to the "StringSuffix" converter.
        /// </summary>
        protected virtual void SetAccessibilityBindings(MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set)
        {
            set.Bind(_captionView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_label").OneWay();
            set.Bind(_showAllButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_show_all").OneWay();
        }
        
        /// <summary>
        /// Casts Context to an Activity, so this throws InvalidCastException when the view was
        /// built with any other kind of context.
        /// </summary>
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity) Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }
        
        /// <summary>
        /// The setters below do not compare old and new values, so each binding update recomputes
        /// the view state.
        /// </summary>
        public bool HasValue
        {
            get => _hasValue;
            set
            {
                _hasValue = value;
                UpdateCaptionVisibility();
            }
        }
        public bool CaptionVisible
        {
            get => _captionVisible;
            set
            {
                _captionVisible = value;
                UpdateCaptionVisibility();
            }
        }

        public FieldState FieldState
        {
            get => _fieldState;
            set
            {
                _fieldState = value;
                UpdateState();
            }
        }

        public FieldInputState InputState
        {
            get => _inputState;
            set
            {
                _inputState = value;
                UpdateState();
            }
        }

        public bool ContentClipped
        {
            get => _contentClipped;
            set
            {
                _contentClipped = value;
                UpdateOverlay();
            }
        }

        /// <summary>
        /// The two captions never show together: with CaptionVisible true, the caption shows when
        /// there is a value and the overlay caption when there is none. With CaptionVisible false,
        /// both are Gone.
        /// </summary>
        private void UpdateCaptionVisibility()
        {
            _captionView.Visibility = GetVisibility(CaptionVisible && HasValue);
            _overlayCaptionView.Visibility = GetVisibility(CaptionVisible && !HasValue);
        }

        /// <summary>
        /// The checks run in order of priority: Disabled wins over Error, and Error over Warning. A
        /// disabled field in the Error state therefore gets the disabled colour.
        /// </summary>
        private void UpdateState()
        {
            if (InputState == FieldInputState.Disabled)
            {
                SetStateColor(Colors.FieldWidgetCaptionDisabled.ToAndroidColor());
            } else if (FieldState == FieldState.Error)
            {
                SetStateColor(Colors.ErrorIndicatorColor.ToAndroidColor());
            } else if (FieldState == FieldState.Warning)
            {
                SetStateColor(Colors.WarningIndicatorColor.ToAndroidColor());
            }
            else
            {
                SetStateColor(Colors.FieldWidgetCaption.ToAndroidColor());
            }
        }

        /// <summary>
        /// The caption and the sublabel always share one state colour.
        /// </summary>
        private void SetStateColor(global::Android.Graphics.Color color)
        {
            _captionView.SetTextColor(color);
            _sublabelView.SetTextColor(color);
        }

        /// <summary>
        /// Clipped content gets the overlay drawable; otherwise the overlay is transparent but
        /// stays in place and still takes its click binding.
        /// </summary>
        private void UpdateOverlay()
        {
            if (ContentClipped)
            {
                _overlayView.SetBackgroundResource(Resource.Drawable.Widget_Field_TextField_OverlayBackground);
            }
            else
            {
                _overlayView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }

        /// <summary>
        /// Hidden views are made Gone rather than Invisible, so they take up no layout space.
        /// </summary>
        private ViewStates GetVisibility(bool visible)
        {
            if (!visible)
            {
                return ViewStates.Gone;
            }
            return ViewStates.Visible;
        }
    }
}

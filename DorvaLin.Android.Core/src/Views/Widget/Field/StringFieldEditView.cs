/*
 * Renders and edits free-text fields. The edit view makes its value input multiline and pushes the
 * view model's cursor position and maximum length into it through one-way bindings. The read view
 * shows the bound string either as plain text or as HTML. Its Content and ShowAsHtml setters both
 * route through one method that picks the visible view. The web view is created lazily, the first
 * time HTML is needed.
 */
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(TextFieldViewModel), FormState.Edit)]
    public sealed class TextFieldEditView : BaseDirectlyEditableFieldEditView<string, TextFieldViewModel>
    {
        /// <summary>
        /// Stored only so the getter can return it; the real limit lives in the value container.
        /// </summary>
        private int _maximumLength;
        public int MaximumLength
        {
            get => _maximumLength;
            // Forwards the limit on every assignment, even when it is unchanged.
            set
            {
                _maximumLength = value;
                ValueLabelContainerView.SetMaxLenght(_maximumLength);
            }
        }

        /// <summary>
        /// Null until the view model sends a position; a null or negative value is stored but
        /// leaves the input untouched.
        /// </summary>
        private int? _cursorPosition;
        public int? CursorPosition
        {
            get => _cursorPosition;
            set
            {
                _cursorPosition = value;
                // For example, a value of 5 puts the caret after the fifth character and focuses
                // the input; -1 does nothing beyond storing.
                if (_cursorPosition.HasValue && _cursorPosition.Value >= 0)
                {
                    var valueView = ValueLabelContainerView.ValueView;
                    valueView.SetSelection(_cursorPosition.Value);
                    valueView.RequestFocus();
                    // A synthetic down/up tap at (0,0) follows the focus request, with both
                    // timestamps taken from the current uptime.
                    valueView.DispatchTouchEvent(MotionEvent.Obtain(global::Android.OS.SystemClock.UptimeMillis(),
                        global::Android.OS.SystemClock.UptimeMillis(),
                        MotionEventActions.Down, 0, 0, MetaKeyStates.None));
                    valueView.DispatchTouchEvent(MotionEvent.Obtain(global::Android.OS.SystemClock.UptimeMillis(),
                        global::Android.OS.SystemClock.UptimeMillis(),
                        MotionEventActions.Up, 0, 0, MetaKeyStates.None));
                    // The selection is set again after the tap, so the caret ends at the requested
                    // position rather than where the tap landed. The position is also mirrored
                    // into the container's SelectionPosition.
                    if (CursorPosition != null)
                    {
                        valueView.SetSelection(CursorPosition.Value);
                        ValueLabelContainerView.SelectionPosition = CursorPosition;
                    }
                }
            }
        }

        public TextFieldEditView(Context context) : base(context)
        {
            // Runs once at construction, so every instance starts in multiline input mode.
            ValueLabelContainerView.SwitchToMultilineTextInputType();
            ValueLabelContainerView.ShouldRequestFocusOnActionButtonFired = true;
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, TextFieldViewModel> set)
        {
            // One-way bindings, so changes in the view never flow back to the view model.
            set.Bind<TextFieldEditView>(this)
                .For(view => view.CursorPosition)
                .To(vm => vm.CursorPosition)
                .OneWay();
            set.Bind<TextFieldEditView>(this)
                .For(view => view.MaximumLength)
                .To(vm => vm.MaximumLength)
                .OneWay();
        }
    }

    [WidgetViewFor(typeof(TextFieldViewModel), FormState.Read)]
    public sealed class TextFieldView : BaseFieldReadView<string, TextFieldViewModel>
    {
        /// <summary>
        /// The plain-text view found in the base layout; it is shown whenever ShowAsHtml is false.
        /// </summary>
        private readonly TextView _valueView;

        /// <summary>
        /// Stays null until HTML is first shown; afterwards it is kept and only hidden.
        /// </summary>
        private WebView _webValueView;

        private string _content;
        public string Content
        {
            get => _content;
            set
            {
                // String equality skips the view refresh when the same text is bound again,
                // avoiding a needless web view reload.
                if (_content == value)
                    return;

                _content = value;
                SetContentToTheRightView();
            }
        }

        private bool _showAsHtml;
        public bool ShowAsHtml
        {
            get => _showAsHtml;
            set
            {
                if (_showAsHtml == value)
                    return;

                _showAsHtml = value;
                SetContentToTheRightView();
            }
        }

        /// <summary>
        /// Single decision point shared by both setters, so the content always lands in the view
        /// matching the current ShowAsHtml value.
        /// </summary>
        private void SetContentToTheRightView()
        {
            if (_showAsHtml)
            {
                SwitchToWebView();
                return;
            }

            SwitchToPlainTextView();
        }

        private void SwitchToWebView()
        {
            _webValueView ??= new WebView(Context, null, Resource.Style.FieldWidgetValue);

            // Adds the web view only while it has no parent, so repeated switches to HTML never
            // add it twice.
            if (_webValueView.Parent == null)
                AddView(_webValueView);
            _webValueView.Visibility = ViewStates.Visible;
            _valueView.Visibility = ViewStates.Gone;
            // The content is loaded as text/html with no base URL, encoding or history URL.
            _webValueView.LoadDataWithBaseURL(null, _content, "text/html", null, null);
        }

        private void SwitchToPlainTextView()
        {
            // In plain mode the web view is hidden only if it already exists; none is created.
            if (_webValueView != null)
                _webValueView.Visibility = ViewStates.Gone;

            _valueView.Visibility = ViewStates.Visible;
            _valueView.Text = _content;
        }

        public TextFieldView(Context context) : base(context)
        {
            // Relies on the base layout containing a TextView with the id value.
            _valueView = FindViewById<TextView>(Resource.Id.value);
        }

        /// <summary>
        /// Replaces the base value binding, so the string reaches Content and passes through the
        /// HTML/plain switch.
        /// </summary>
        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TextFieldViewModel> set)
        {
            set.Bind<TextFieldView>(this)
                .For(t => t.Content)
                .To(vm => vm.StringValue)
                .OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, TextFieldViewModel> set)
        {
            // Keeps the base bindings before adding the HTML flag.
            base.AdditionalBindings(set);
            set.Bind<TextFieldView>(this)
                .For(v => v.ShowAsHtml)
                .To(vm => vm.ShowAsHtml)
                .OneWay();
        }
    }
}

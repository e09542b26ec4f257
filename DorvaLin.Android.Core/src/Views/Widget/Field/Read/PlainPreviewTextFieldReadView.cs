/*
 * Shows a text field read-only as unformatted text, capped at a bindable number of lines. It also
 * shows an optional problem message and a "show all" button. The constructor finds the three child
 * views in the inflated presenter layout, and the binding overrides then wire them to the view
 * model. A tap on the value text and a tap on the button both run the same ContentTapCommand.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    public sealed class PlainPreviewTextFieldReadView : BaseFieldReadView<TextFieldViewModel>
    {
        /// <summary>
        /// Line cap used whenever VisibleRows is null.
        /// </summary>
        private const int DEFAULT_VISIBLE_ROWS = 5;

        private readonly TextView _valueView;
        private readonly MessageControl _messageControl;
        private readonly TextView _showAllButton;

        private int? _visibleRows;

        protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_PlainPreviewText;
        protected override bool ValuePresenterInline => true;
        protected override int? ValuePresenterMainValueChildViewId => Resource.Id.textFieldWidgetValue;
        protected override FieldValueColoring ValueColoring => FieldValueColoring.None;

        public int? VisibleRows
        {
            get => _visibleRows;
            set
            {
                _visibleRows = value;
                // _valueView is assigned only after the base constructor returns, so ?. skips the
                // call if the setter runs before that. Examples: a null value gives
                // SetMaxLines(5), and 3 gives SetMaxLines(3).
                _valueView?.SetMaxLines(_visibleRows ?? DEFAULT_VISIBLE_ROWS);
            }
        }

        public PlainPreviewTextFieldReadView(Context context)
            : base(context)
        {
            // The ids must exist in the presenter layout. FindViewById returns null for a missing
            // id, and the bindings below would then target null.
            _valueView = FindViewById<TextView>(Resource.Id.textFieldWidgetValue);
            _messageControl = FindViewById<MessageControl>(Resource.Id.textFieldWidgetProblemMessage);
            _showAllButton = FindViewById<TextView>(Resource.Id.textFieldWidgetShowAllButton);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            set.Bind(_valueView).For(view => view.Text).To(vm => vm.UnformattedText).OneWay();
            set.Bind(_valueView).For("Click").To(vm => vm.ContentTapCommand).OneWay();
            // The binding targets this view rather than _valueView, so each change goes through
            // the VisibleRows setter and reapplies the line cap.
            set.Bind(this).For(view => view.VisibleRows).To(vm => vm.VisibleRows).OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // Keeps the bindings the base class sets up before adding this view's own.
            base.AdditionalBindings(set);

            // ProblemMessage drives both the control's visibility, through the VisibilityString
            // converter, and its text, so visibility follows the message string.
            set.Bind(_messageControl).For(view => view.Visibility).To(vm => vm.ProblemMessage).WithConversion("VisibilityString").OneWay();
            set.Bind(_messageControl).For(view => view.Message).To(vm => vm.ProblemMessage).OneWay();
            set.Bind(_messageControl).For(view => view.Level).To(vm => vm.ProblemMessageLevel).OneWay();

            set.Bind(_showAllButton).For(view => view.Text).To(vm => vm.ShowAllButtonCaption).OneWay();
            set.Bind(_showAllButton).For("Click").To(vm => vm.ContentTapCommand).OneWay();
            // Unlike the message control, the button's visibility comes from a separate
            // ShowAllButtonVisible value through the Visibility converter.
            set.Bind(_showAllButton).For(view => view.Visibility).To(vm => vm.ShowAllButtonVisible).WithConversion("Visibility").OneWay();
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            set.Bind(_valueView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
            set.Bind(_showAllButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_show_all").OneWay();
        }
    }
}

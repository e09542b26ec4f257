/*
 * Shows a field value as a hyperlink-style text that can run a command when tapped. It reuses the
 * display value presenter layout and binds the text to StringValue, the click to TapCommand and
 * the underline to Tappable. Descendant focus is blocked so that this view, not the inner text
 * view, takes focus.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    /// <summary>
    /// View that presents value of field <see cref="IFieldWithHyperlinkValueViewModel"/>
    /// as a hyperlink.
    /// </summary>
    /// <seealso cref="BaseFieldReadView{TViewModel}"/>
    [WidgetViewFor(typeof(IFieldWithHyperlinkValueViewModel))]
    public sealed class FieldWithHyperlinkValueView : BaseFieldReadView<IFieldWithHyperlinkValueViewModel>
    {
        private readonly TextView _valueView;

        protected override int ValuePresenterLayoutId
        {
            get { return Resource.Layout.Widget_Field_Read_Presenter_DisplayValue; }
        }

        protected override FieldValueColoring ValueColoring => FieldValueColoring.Background;

        public FieldWithHyperlinkValueView(Context context)
            : base(context)
        {
            // With BlocksDescendants, the clickable value text view never receives focus, even
            // though it handles taps; focus stays on this view.
            DescendantFocusability = DescendantFocusability.BlocksDescendants;
            _valueView = FindViewById<TextView>(Resource.Id.fieldWidgetValue);
        }

        protected override void ValueBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, IFieldWithHyperlinkValueViewModel> set)
        {
            // StringValue supplies the text, just as in FieldDisplayValueView.
            set.Bind(_valueView).For(t => t.Text).To(vm => vm.StringValue).OneWay();
            // A tap on the text runs the view model's TapCommand.
            set.Bind(_valueView).For("Click").To(vm => vm.TapCommand).OneWay();
            // The underline follows Tappable, so the text only looks like a link when the view
            // model says it is tappable.
            set.Bind(_valueView).For("TextUnderline").To(vm => vm.Tappable).OneWay();
        }

        protected override void ValueAccessibilityBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, IFieldWithHyperlinkValueViewModel> set)
        {
            set.Bind(_valueView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
        }

        /// <summary>
        /// Only the link text colour changes; the underline is drawn by the text view in that same
        /// colour.
        /// </summary>
        protected override void SetValueForegroundColor(Color foregroundColor)
        {
            _valueView.SetTextColor(foregroundColor);
        }
    }
}

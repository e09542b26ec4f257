/*
 * Shows a text field's unformatted text as a plain read-only value inside the shared field read
 * layout. It also gives that value an accessibility content description built from the view
 * model's accessibility id with a "_value" suffix.
 */
using Android.Content;
using Android.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    public sealed class PlainInlineTextFieldReadView : BaseFieldReadView<TextFieldViewModel>
    {
        private readonly TextView _valueView;

        protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_DisplayValue;

        protected override FieldValueColoring ValueColoring => FieldValueColoring.Background;

        public PlainInlineTextFieldReadView(Context context) : base(context)
        {
            // Runs after the base constructor, which must already have placed the value presenter
            // layout containing this id.
            _valueView = FindViewById<TextView>(Resource.Id.fieldWidgetValue);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // UnformattedText is shown as-is, not the formatted text.
            set.Bind(_valueView)
                .For(t => t.Text)
                .To(vm => vm.UnformattedText)
                .OneWay();
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TextFieldViewModel> set)
        {
            // The content description is made by passing AccessibilityId to the StringSuffix
            // converter with "_value" as its parameter, giving the value its own id apart from the
            // field's.
            set.Bind(_valueView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value")
                .OneWay();
        }
    }
}

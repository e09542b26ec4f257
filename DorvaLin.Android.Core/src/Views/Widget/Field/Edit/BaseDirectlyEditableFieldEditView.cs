/*
 * Binds the accessibility descriptions of a directly editable field's two value views. The
 * editable value view gets the view model's AccessibilityId with the "_value" suffix, and the
 * formatted value label gets it with "_value_formatted". Both go through the StringSuffix
 * converter.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public abstract class BaseDirectlyEditableFieldEditView<TViewModelType> : BaseLabelAndValueFieldEditView<TViewModelType>
        where TViewModelType : IFieldViewModel
    {
        protected BaseDirectlyEditableFieldEditView(Context context)
            : base(context)
        {
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            // ValueView is cast to FieldValueEditText, so a subclass whose value view is any other
            // type fails with an InvalidCastException when the bindings are built.
            set.Bind((FieldValueEditText) ValueLabelContainerView.ValueView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();

            set.Bind(ValueLabelContainerView.ValueLabelView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value_formatted").OneWay();
        }
    }
}

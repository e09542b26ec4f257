/*
 * Binds accessibility descriptions for fields whose value is edited in place, giving the editable
 * value view and its formatted label view separate content descriptions. It replaces the base
 * class's value-only accessibility binding, so the label binding made in BaseFieldReadView still
 * applies.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    public abstract class BaseDirectlyEditableFieldEditView<T, TViewModelType> : BaseLabelAndValueFieldEditView<T, TViewModelType> 
        where TViewModelType : DorvaLin.Core.DSL.ViewModel.Widget.Field.IFieldViewModel<T>
    {
        public BaseDirectlyEditableFieldEditView(Context context) : base(context)
        {
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // Both bindings take the same AccessibilityId; only the suffix given to the
            // StringSuffix converter differs, so the raw editor and the formatted display get
            // distinct descriptions.
            set.Bind<EditText>(ValueLabelContainerView.ValueView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value")
                .OneWay();

            set.Bind<TextView>(ValueLabelContainerView.ValueLabelView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value_formatted")
                .OneWay();
        }
    }
}

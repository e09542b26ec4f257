/*
 * An edit-state view for a nullable boolean field. WidgetViewFor pairs it with
 * BooleanFieldViewModel in FormState.Edit. A checkbox is laid out horizontally, its checked state
 * is bound TwoWay to the view model's value, and the checkbox carries an accessibility
 * description.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	[WidgetViewFor(typeof(BooleanFieldViewModel), FormState.Edit)]
    public sealed class BooleanFieldEditView : BaseFieldEditView<bool?, BooleanFieldViewModel>
    {
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_BooleanField_Edit;

		public BooleanFieldEditView(Context context) : base(context)
		{
			Orientation = Orientation.Horizontal;
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, BooleanFieldViewModel> set)
		{
			var valueCheckBox = FindViewById<CheckBox>(Resource.Id.value);
			// TwoWay writes a user's tap on the checkbox back into vm.Value, which is a nullable
			// bool.
			set.Bind(valueCheckBox).For(t => t.Checked).To(vm => vm.Value).TwoWay();
			// The accessibility id passes through the StringSuffix converter with "_value", as in
			// the other field views.
			set.Bind(valueCheckBox).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
		}
    }
}

/*
 * A read-state view for a nullable boolean field. WidgetViewFor pairs it with
 * BooleanFieldViewModel in FormState.Read. The view binds only the checkbox's accessibility
 * description; the checkbox's checked state gets no binding here.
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
	[WidgetViewFor(typeof(BooleanFieldViewModel), FormState.Read)]
	public sealed class BooleanFieldView : BaseFieldReadView<bool?, BooleanFieldViewModel>
    {
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_BooleanField_Read;

		public BooleanFieldView(Context context) : base(context)
		{
			Orientation = Orientation.Horizontal;
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, BooleanFieldViewModel> set)
		{
			var valueCheckBox = FindViewById<CheckBox>(Resource.Id.value);
			// The Checked property is left unbound, so this method sets only the
			// ContentDescription, taken from AccessibilityId with the "_value" suffix parameter.
			set.Bind(valueCheckBox).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
		}
	}
}

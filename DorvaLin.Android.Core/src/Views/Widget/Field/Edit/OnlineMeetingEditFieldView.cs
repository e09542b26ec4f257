/*
 * Edit view for the online-meeting option of a form: a checkbox and its label, inflated from a
 * layout into this frame. SetBindings creates a new binding context for the given view model. It
 * then binds the checkbox state two ways, enables the checkbox only when the model is not
 * disabled, and sets the label text.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	[WidgetViewFor(typeof(OnlineMeetingViewModel), FormState.Edit)]
	public sealed class OnlineMeetingEditFieldView : BindingOwnerFrameLayout, IBindingOwnerWidgetView
	{
		private readonly CheckBox _checkBox;
		private readonly TextView _label;

		public OnlineMeetingEditFieldView(Context context)
			: base(context)
		{
			var view = View.Inflate(Context, Resource.Layout.Widget_Field_OnlineMeeting_Edit, this);

			_checkBox = view.FindViewById<CheckBox>(Resource.Id.onlineMeetingCheckbox);
			_label = view.FindViewById<TextView>(Resource.Id.onlineMeetingCheckboxLabel);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// Each call replaces the binding context with a new one. The bindings below expect the
			// model to be an OnlineMeetingViewModel.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var set = this.CreateBindingSet<OnlineMeetingEditFieldView, OnlineMeetingViewModel>();

			set.Bind(_checkBox).For(t => t.Checked).To(vm => vm.IsOnlineMeeting).TwoWay();
			// Enabled is the negation of Disabled, so a disabled model greys out the checkbox.
			set.Bind(_checkBox).For(t => t.Enabled).To(vm => vm.Disabled).WithConversion("BooleanNegation").OneWay();
			set.Bind(_label).For(v => v.Text).To(vm => vm.ToggleOnlineMeetingLabel).OneWay();

			set.Apply();
		}
	}
}

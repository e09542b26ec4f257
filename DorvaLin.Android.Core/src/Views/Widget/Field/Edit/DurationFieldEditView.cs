/*
 * Edit view for duration fields. It reuses the label-and-value layout of its base class and makes
 * the value area open the view model's editor when tapped.
 */
using Android.Content;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	[WidgetViewFor(typeof(DurationFieldViewModel), FormState.Edit)]
	public class DurationFieldEditView : BaseLabelAndValueFieldEditView<DurationFieldViewModel>
	{
		public DurationFieldEditView(Context context)
			: base(context)
		{
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, DurationFieldViewModel> set)
		{
			// Calling the base first keeps the bindings the base class adds; this override only
			// adds the click command on top.
			base.AdditionalBindings(set);

			set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.EditCommand).OneWay();
		}
	}
}

/*
 * Edits a nullable decimal duration as a label-and-value field. Tapping the value container runs
 * the view model's edit command.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	/// <summary>
	/// Field view for the DurationField edit.
	/// </summary>
	[WidgetViewFor(typeof(DurationFieldViewModel), DSL.Model.Form.FormState.Edit, Framework.Form.FormStyle.Default)]
	public class DurationFieldEditView : BaseLabelAndValueFieldEditView<decimal?, DurationFieldViewModel>
	{
		public DurationFieldEditView(Context context)
			: base(context)
		{
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, DurationFieldViewModel> set)
		{
			base.AdditionalBindings(set);

			// Added after the base additional bindings. OneWay, so a command replaced on the view
			// model later still reaches the container.
			set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.EditCommand).OneWay();
		}
	}
}

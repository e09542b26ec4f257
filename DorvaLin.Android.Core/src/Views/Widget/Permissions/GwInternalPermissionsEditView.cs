/*
 * Edit-state view for the internal permissions widget, chosen through WidgetViewFor with
 * FormState.Edit. Its SetBindings builds a fresh binding context on the given view model and binds
 * the caption once and the view's visibility one-way.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions {
	[WidgetViewFor(typeof(GwInternalPermissionsViewModel), FormState.Edit)]
	public sealed class GwInternalPermissionsEditView : GwInternalPermissionsView {
		public GwInternalPermissionsEditView(Context context) : base(context) {}

		public override void SetBindings(WidgetViewModel viewModel) {
			// The context must be replaced before CreateBindingSet, because the set binds against
			// whatever BindingContext holds at that moment.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			MvxFluentBindingDescriptionSet<GwInternalPermissionsEditView, GwInternalPermissionsViewModel> bindingSet = this.CreateBindingSet<GwInternalPermissionsEditView, GwInternalPermissionsViewModel>();
			
			// OneTime reads the caption once when applied, so later caption changes are not shown.
			bindingSet.Bind(Caption).For("TranslationText").To(vm => vm.Caption).OneTime();
			bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
			
			bindingSet.Apply();
		}
	}
}

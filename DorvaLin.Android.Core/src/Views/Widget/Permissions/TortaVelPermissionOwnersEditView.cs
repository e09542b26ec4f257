/*
 * Edit-state view for TortaVelPermissionOwnersViewModel that replaces the inherited binding with
 * its own, smaller set. SetBindings binds the inherited Caption view once and the widget
 * visibility one way.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    /// <summary>
    /// Edit-state smart form view for TortaVelPermissionOwnersViewModel.
    /// </summary>
    [WidgetViewFor(typeof(TortaVelPermissionOwnersViewModel), FormState.Edit, FormStyle.Default)]
    public class TortaVelPermissionOwnersEditView : TortaVelPermissionOwnersView
    {
        public TortaVelPermissionOwnersEditView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The base SetBindings is not called, so only these two bindings exist in edit state.
        /// </summary>
        public override void SetBindings(WidgetViewModel viewModel)
        {
            // The view model must be the context source before the set is created and applied.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<TortaVelPermissionOwnersEditView, TortaVelPermissionOwnersViewModel>();
            set.Bind(Caption).For("TranslationText").To(vm => vm.Caption).OneTime();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            set.Apply();
        }
    }
}

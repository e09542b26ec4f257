/*
 * Vertical container widget for permissions that inflates no layout of its own. Its only content
 * is the child widget views passed to SetChildren, which are laid out by the
 * SetChildrenWithStandardSpace helper. SetBindings binds just the widget's visibility, through the
 * Visibility converter.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    [WidgetViewFor(typeof(TortaVelPermissionsViewModel))]
    public sealed class TortaVelPermissionsView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IInlinedChildOwnerWidgetView
    {
        public TortaVelPermissionsView(Context context) : base(context)
        {
            // Fills the parent's width, and the height wraps the stacked children.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Vertical orientation stacks the children one under another.
            Orientation = Orientation.Vertical;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context must exist before the set is created, because the set binds against this
            // view model.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<TortaVelPermissionsView, TortaVelPermissionsViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();

            set.Apply();
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<View>> children)
        {
            // Hands placement and spacing of the children to the shared
            // SetChildrenWithStandardSpace extension.
            this.SetChildrenWithStandardSpace(children);
        }
    }
}

/*
 * Stacks child widget views vertically at full parent width with wrapped height. The children are
 * placed with the standard spacing helper. SetBindings creates a binding context for the given
 * view model and binds only its Visibility, one-way through the "Visibility" converter.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Layout
{
    public class VerticalLayoutView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        public VerticalLayoutView(Context context) : base(context)
        {
            // Match-parent width with wrap-content height, so the view grows with its children.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Virtual so that subclasses can place children differently from the standard spacing.
        /// </summary>
        public virtual void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            this.SetChildrenWithStandardSpace(children);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // Typed against WidgetViewModel, so only its base members, such as Visibility, can be
            // bound here.
            var bindings = this.CreateBindingSet<VerticalLayoutView, WidgetViewModel>();

            bindings.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility)
                .WithConversion("Visibility").OneWay();

            bindings.Apply();
        }
    }
}

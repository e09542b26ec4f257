/*
 * Groups toggle settings in a vertical layout. SetBindings ties only the group's visibility to its
 * view model, and the child widget views passed to SetChildren are handed to ReplaceChildren for
 * this layout.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings;
using Binding = Cirrious.MvvmCross.Binding.Binding;

namespace DorvaLin.Android.Core.Views.Widget.Settings
{
    [WidgetViewFor(typeof(ToggleGroupViewModel), FormState.Read, FormStyle.Default)]
    public sealed class ToggleGroupView : BindingOwnerLinearLayout, IChildOwnerWidgetView
    {
        public ToggleGroupView(Context context) 
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The view model becomes the binding source here; visibility is its only binding,
            // converted by the Visibility converter.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<ToggleGroupView, ToggleGroupViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            set.Apply();
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<Android.Views.View>> children)
        {
            this.ReplaceChildren(children);
        }
    }
}

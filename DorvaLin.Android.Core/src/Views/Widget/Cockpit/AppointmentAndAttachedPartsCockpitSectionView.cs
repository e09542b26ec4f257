/*
 * Stacks the child widget views of a cockpit section vertically, with a divider drawn between
 * neighbouring children. SetChildren appends each child's platform view in the order the children
 * are enumerated. SetBindings gives the layout an Android binding context over the view model. It
 * then binds only the section's visibility, one way.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Android.Core.Views.Widget.Cockpit
{
    [WidgetViewForAttribute(typeof(AppointmentAndAttachedPartsCockpitSectionWidgetViewModel))]
    public sealed class AppointmentAndAttachedPartsCockpitSectionView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        public AppointmentAndAttachedPartsCockpitSectionView(Context context) : base(context)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;

            // Middle draws dividers only between children, not above the first child or below the
            // last.
            ShowDividers = ShowDividers.Middle;
            SetDividerDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.item_divider_normal));
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            // Each call appends after any views already present, and nothing is removed first.
            foreach (var child in children.Select(child => child.PlatformView))
            {
                AddView(child);
            }
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding set created next works through the owner's binding context, so the
            // context is assigned before the set is built.
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<AppointmentAndAttachedPartsCockpitSectionView, AppointmentAndAttachedPartsCockpitSectionWidgetViewModel>();

            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Apply();
        }
    }
}

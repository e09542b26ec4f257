/*
 * Shows a read-mode cockpit section as a vertical stack of child widget views with a divider
 * drawable between them. The constructor sets up layout and dividers, SetChildren appends the
 * children's platform views, and SetBindings ties the visibility of the whole section to its view
 * model.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using AndroidX.Core.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(AppointmentAndAttachedPartsCockpitSectionWidgetViewModel), FormState.Read)]
    public sealed class AppointmentAndAttachedPartsCockpitSectionView : BindingOwnerLinearLayout, IChildOwnerWidgetView,
        IScrollableWidgetView, IFillerWidgetView
    {
        public AppointmentAndAttachedPartsCockpitSectionView(Context context) : base(context)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;
            // Middle draws a divider only between children, not before the first or after the
            // last, so a section with a single child shows none.
            ShowDividers = global::Android.Widget.ShowDividers.Middle;
            SetDividerDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.item_divider_normal));
        }

        public void SetChildren(IEnumerable<ICrossWidget<global::Android.Views.View>> children)
        {
            // Each child's PlatformView is appended in enumeration order; existing children are
            // not removed, so a second call adds more views.
            foreach (var view in children.Select(child => child.PlatformView))
            {
                AddView(view);
            }
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding context must be set before CreateBindingSet, because the set binds
            // against this owner's context with the view model as its source.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var source = this.CreateBindingSet<AppointmentAndAttachedPartsCockpitSectionView,
                AppointmentAndAttachedPartsCockpitSectionWidgetViewModel>();

            source.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility)
                .WithConversion("Visibility").OneWay();
            
            source.Apply();
        }
    }
}

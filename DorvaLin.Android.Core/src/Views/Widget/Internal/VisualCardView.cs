using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using WidgetView = Android.Views.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    /// <summary>
    /// Lays out a vertical card with an optional caption and a list of child widget views. The
    /// constructor inflates the caption into the card. SetBindings ties the caption text, the
    /// caption's visibility and the card's own visibility to a VisualCardViewModel. SetChildren
    /// appends the platform view of each child widget below the caption.
    /// </summary>
    [WidgetViewFor(typeof(VisualCardViewModel))]
    public sealed class VisualCardView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        // Controls

        private readonly TextView _caption;


        // Lifecycle

        public VisualCardView(Context context) : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            Inflate(Context, Resource.Layout.Widget_Visual_Card, this);

            // Vertical orientation stacks the caption and every child added later in a single
            // column.
            Orientation = global::Android.Widget.Orientation.Vertical;

            _caption = FindViewById<TextView>(Resource.Id.fieldGroupCaption);
        }


        // IBindingOwnerWidgetView

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, inflator: this, dataContext: viewModel);
            var bindingSet = this.CreateBindingSet<VisualCardView, VisualCardViewModel>();
            bindingSet.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            // The fallback is the bool Visibility == ViewStates.Gone, computed once when
            // SetBindings runs.
            bindingSet.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString").WithFallback(Visibility == ViewStates.Gone);
            bindingSet.Bind(this).For(field => field.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            bindingSet.Apply();
        }


        // IChildOwnerWidgetView

        public void SetChildren(IEnumerable<ICrossWidgetView<WidgetView>> children)
        {
            // Select is lazy, so each child's PlatformView is read during the loop below.
            var androidViews = children.Select(child => child.PlatformView);
            foreach (var androidView in androidViews)
            {
                // Children are appended after the inflated caption, in the order the sequence
                // yields them.
                AddView(androidView);
            }
        }
    }
}

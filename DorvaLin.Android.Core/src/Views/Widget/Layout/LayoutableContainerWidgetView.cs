/*
 * Shows a container widget for each view model type listed in the WidgetViewFor attributes,
 * handing layout work to the LayoutableContainerView base class. SetBindings builds a fresh
 * MvvmCross binding context for the given view model and binds two properties one-way: Visibility
 * (through the "Visibility" converter) and Layouter. Root size changes from the widget tree are
 * passed on as parent size changes. Bindings are cleared before each rebind and again when the
 * view leaves the window.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Layout
{
    [WidgetViewFor(typeof(VerticalLayoutViewModel))]
    [WidgetViewFor(typeof(HorizontalLayoutViewModel))]
    [WidgetViewFor(typeof(LayoutColumnViewModel))]
    [WidgetViewFor(typeof(AssistantViewModel))]
    [WidgetViewFor(typeof(AssistantPageViewModel))]
    [WidgetViewFor(typeof(ZLayoutViewModel))]
    [WidgetViewFor(typeof(CompositeWidgetViewModel))]
    [WidgetViewFor(typeof(DorvaLin.Core.DSL.ViewModel.Widget.Permissions.PermissionsViewModel))]
    [WidgetViewFor(typeof(SuggestedRecordsViewModel))]
    [WidgetViewFor(typeof(PicassoSearchLayoutViewModel))]
    [WidgetViewFor(typeof(SimpleLayoutableContainerViewModel))]
    [WidgetViewFor(typeof(RecordSummaryViewModel))]
    public class LayoutableContainerWidgetView : LayoutableContainerView, IBindingOwnerWidgetView, IChildOwnerWidgetView, IFullSizeRootWidgetView, IRootAwareWidgetView<Size>
    {
        /// <summary>
        /// Casts Context to Activity, so reading this on a view created with a non-Activity context
        /// throws InvalidCastException.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity) Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public LayoutableContainerWidgetView(Context context)
            : base(context)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Drops the bindings from an earlier SetBindings call, so a rebind to a new view model
            // leaves no live bindings on the old one.
            BindingContext?.ClearAllBindings();
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // Binding expressions are typed against ILayoutableContainerViewModel rather than
            // WidgetViewModel, so they can reach Layouter.
            var bindings = this.CreateBindingSet<LayoutableContainerWidgetView, ILayoutableContainerViewModel>();

            bindings.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility)
                .WithConversion("Visibility").OneWay();

            // One-way binding, so the view never writes Layouter back to the view model.
            bindings.Bind(this).For(view => view.Layouter).To(vm => vm.Layouter).OneWay();

            bindings.Apply();
        }

        public void OnRootSizeChanged(Size newSize)
        {
            // The root's size is treated as this view's parent size.
            OnParentSizeChanged(newSize);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Bindings stay cleared until SetBindings is called again; a later call clears the
            // same context again, which does no harm.
            BindingContext?.ClearAllBindings();
        }
    }
}

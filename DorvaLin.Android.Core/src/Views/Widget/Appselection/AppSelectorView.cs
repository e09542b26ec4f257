/*
 * Grid widget that lists apps for an AppSelectorViewModel and sizes its columns from its own
 * width. It starts invisible and posts Init from the constructor and from each changed layout.
 * Init asks the size provider for sizes in points, converts them to pixels and applies padding,
 * spacing, column count and column width, then shows the grid. SetBindings binds the provider,
 * builds the adapter with it, then binds the items and item clicks.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.View;
using Android.Runtime;
using Android.Views;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    [WidgetViewForAttribute(typeof(AppSelectorViewModel))]
    public sealed class AppSelectorView : BindingOwnerGridView, IBindingOwnerWidgetView, IScrollableWidgetView
    {
        public IAppSelectorSizeProvider AppSelectorSizeProvider { get; set; }

        /// <summary>
        /// Uses AppSelectorStyleAttribute as the default style attribute, since no XML attributes
        /// are passed.
        /// </summary>
        public AppSelectorView(Context context) : base(context, null, Resource.Attribute.AppSelectorStyleAttribute)
        {
            Visibility = ViewStates.Invisible;

            StretchMode = StretchMode.StretchColumnWidth;

            Post(Init);
        }
        
        private void Init()
        {
            // Requires AppSelectorSizeProvider to be bound before this posted call runs, and
            // MeasuredWidth to have been set by layout.
            AppSelectorSizeProvider.CalculateSizes(Context.ConvertPixelsToPoints(MeasuredWidth));

            var numColumns = AppSelectorSizeProvider.NumberOfColumns;
            var desiredInAppSize = Context.ConvertPointsToPixels(AppSelectorSizeProvider.DesiredInAppSize);
            var spacing = Context.ConvertPointsToPixels(AppSelectorSizeProvider.DesiredSpacing);

            SetPadding(spacing, spacing, spacing, spacing);
            SetVerticalSpacing(spacing);
            SetHorizontalSpacing(spacing);
            SetNumColumns(numColumns);
            SetColumnWidth(desiredInAppSize);
            Visibility = ViewStates.Visible;
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // This binding is applied on its own before the adapter is built, so the adapter
            // receives the bound provider. An adapter built earlier would get the property's
            // initial null.
            this.CreateBinding(this).For(t => t.AppSelectorSizeProvider).To((AppSelectorViewModel vm) => vm.AppSelectorSizeProvider).Apply();

            Adapter = new AppSelectorAdapter(Context, BindingContext, AppSelectorSizeProvider);

            var set = this.CreateBindingSet<AppSelectorView, AppSelectorViewModel>();
            set.Bind(this)
                .For(t => t.ItemsSource)
                .To(vm => vm.InApps)
                .OneWay();
            set.Bind(this)
                .For(t => t.ItemClick)
                .To(vm => vm.InAppSelectedCommand)
                .OneWay();
            set.Apply();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (changed)
            {
                Post(Init);
            }
        }
    }
}

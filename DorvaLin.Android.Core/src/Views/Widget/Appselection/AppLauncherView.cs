/*
 * Builds the app launcher widget, a vertical layout inflated with a caption and an
 * AppLauncherGridView and bound to an AppLauncherViewModel. SetBindings creates the binding
 * context, then binds the caption's text and visibility, the size provider, the grid's items and
 * its item click command. Setting the size provider hands it to the grid and builds a new
 * AppSelectorAdapter from the current BindingContext. The provider binding therefore only works
 * after SetBindings has assigned that context.
 */
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Base.Resource;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    [WidgetViewForAttribute(typeof(AppLauncherViewModel))]
    public class AppLauncherView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private TextView _caption;
        private AppLauncherGridView _appsGrid;

        /// <summary>
        /// The provider is stored on the grid rather than here, so the grid's posted Init sees the
        /// same provider that the adapter uses.
        /// </summary>
        public IAppSelectorSizeProvider AppSelectorSizeProvider
        {
            get
            {
                return _appsGrid.AppSelectorSizeProvider;
            }
            set
            {
                _appsGrid.AppSelectorSizeProvider = value;
                // Each assignment replaces the grid's adapter, and the adapter reads its icon
                // margin from this provider.
                _appsGrid.Adapter = new AppSelectorAdapter(Context, BindingContext, AppSelectorSizeProvider);
            }
        }

        public AppLauncherView(Context context) : base(context)
        {
            Inflate(Context, Resource.Layout.Widget_AppSelection_AppLauncher, this);

            Orientation = Orientation.Vertical;
            SetBackgroundColor(Colors.BlockContentStyleBackground.ToAndroidColor());

            _caption = FindViewById<TextView>(Resource.Id.appLauncherCaption);
            _appsGrid = FindViewById<AppLauncherGridView>(Resource.Id.appLauncherAppsGrid);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<AppLauncherView, AppLauncherViewModel>();

            set.Bind(_caption)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();

            // The caption is hidden or shown from the same Caption string through the
            // VisibilityString converter.
            set.Bind(_caption)
                .For(view => view.Visibility)
                .To(vm => vm.Caption)
                .WithConversion("VisibilityString")
                .OneWay();

            set.Bind(this)
                .For(view => view.AppSelectorSizeProvider)
                .To(vm => vm.AppSelectorSizeProvider)
                .OneWay();

            set.Bind(_appsGrid)
                .For(view => view.ItemsSource)
                .To(vm => vm.InApps)
                .OneWay();

            set.Bind(_appsGrid)
                .For(view => view.ItemClick)
                .To(vm => vm.InAppSelectedCommand)
                .OneWay();

            set.Apply();
        }
    }
}

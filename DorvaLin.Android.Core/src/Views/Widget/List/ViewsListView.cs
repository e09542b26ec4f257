/*
 * Widget for ViewsListViewModel and MapViewsListViewModel: a linear layout holding a caption and a
 * ViewsListAdaptiveListView. The constructor inflates the layout into this view and keeps both
 * children. SetBindings then binds them to a view model through ViewsListViewModel property paths.
 * A MapViewsListViewModel passed in must offer the same property names for these bindings to
 * resolve.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [WidgetViewFor(typeof(ViewsListViewModel))]
    [WidgetViewFor(typeof(MapViewsListViewModel))]
    public sealed class ViewsListView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Both children are readonly, set once in the constructor, and every binding in
        /// SetBindings refers to them.
        /// </summary>
        private readonly ViewsListAdaptiveListView _viewsListView;
        private readonly TextView _caption;

        public ViewsListView(Context context) : base(context)
        {
            // Passing this as the root attaches the inflated layout directly to this view.
            View view = View.Inflate(Context, Resource.Layout.Widget_List_ViewsList, this);
			_caption = view.FindViewById<TextView>(Resource.Id.listCaption);
            _viewsListView = view.FindViewById<ViewsListAdaptiveListView>(Resource.Id.listView);
        }

		public void SetBindings(WidgetViewModel viewModel)
		{
			// Each call replaces the binding context with one whose source is the given view
			// model.
			BindingContext = new MvxAndroidBindingContext(this.Context, this, viewModel);
			MvxFluentBindingDescriptionSet<ViewsListView, ViewsListViewModel> set = this.CreateBindingSet<ViewsListView, ViewsListViewModel>();
			set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

			// The list's rows come from the view model's Views collection; each element becomes
			// one ViewsListItemViewModel row.
			set.Bind(_viewsListView).For(l => l.ItemsSource).To(vm => vm.Views);
			set.Bind(_viewsListView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
			set.Bind(_viewsListView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();

			set.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
			// Caption sets both the text and the visibility, so an empty caption can hide its
			// line.
			set.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");

			set.Apply();
		}
    }
}

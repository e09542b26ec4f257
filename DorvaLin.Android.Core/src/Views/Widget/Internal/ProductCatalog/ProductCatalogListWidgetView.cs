/*
 * A product catalogue widget: a list, a message view and a scroll handler bound to a catalogue
 * list view model. SetBindings looks up the list and message views by id, so they must already be
 * in this view's tree. It then binds the widget's visibility, the adapter's items, the scroll
 * handler and the message.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ProductCatalog
{
	[Register("dorvaLin.android.core.views.widget.productCatalog.ProductCatalogListWidgetView")]
	[InflateWidgetView]
	[WidgetViewFor(typeof(ProductCatalogListViewModel))]
	public sealed class ProductCatalogListWidgetView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
	{
		/// <summary>
		/// The layout the widget's children come from; it must contain views with the ids list and
		/// listMessage.
		/// </summary>
		public static readonly int LayoutId = Resource.Layout.Widget_Internal_ProductCatalogList;

		public ProductCatalogListWidgetView(Context context, IAttributeSet attributeSet) : base(context)
		{
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			var widget = FindViewById<ProductCatalogListView>(Resource.Id.list);
			var messageView = FindViewById<ListMessageView>(Resource.Id.listMessage);

			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var set = this.CreateBindingSet<ProductCatalogListWidgetView, ProductCatalogListViewModel>();

			set.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			// Items go to the adapter, not the list, so widget.Adapter must be non-null when
			// SetBindings runs.
			set.Bind(widget.Adapter)
				.For(view => view.ItemsSource)
				.To(vm => vm.Items)
				.OneWay();

			// The custom "RecyclerViewScrollHandler" target hands the view model's scroll handler
			// to the list.
			set.Bind(widget)
				.For("RecyclerViewScrollHandler")
				.To(vm => vm.ScrollHandler)
				.OneWay();

			set.Bind(messageView)
			   .For(view => view.Message)
			   .To(vm => vm.Message)
			   .OneWay();

			set.Apply();
		}
	}
}

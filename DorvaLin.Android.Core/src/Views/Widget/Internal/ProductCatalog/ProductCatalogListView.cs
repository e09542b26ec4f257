/*
 * A product catalogue list built on the renderable list base. The constructor installs the
 * catalogue list renderer. CreateListItemView makes each row view, and CreateItemBindings binds
 * that row's controls to its item view model. The add, plus and minus buttons each bind their text
 * and tap command, and the add button also binds its enabled state. The quantity field and unit
 * label bind from the item too.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ProductCatalog
{
	[Register("dorvaLin.android.core.views.widget.productCatalog.ProductCatalogListView")]
	public class ProductCatalogListView :
		RenderableListViewBase<ProductCatalogListItemView, ProductCatalogListItemRenderer>, IScrollableWidgetView
	{
		public ProductCatalogListView(Context context, IAttributeSet attributeSet) : base(context)
		{
			// The renderer is set in the constructor so it is in place before any rows are
			// rendered.
			ListRenderer = new ProductCatalogListRenderer();
		}

		/// <summary>
		/// The factory the base uses for new rows; each row creates its own controls layout.
		/// </summary>
		protected override ProductCatalogListItemView CreateListItemView()
		{
			return new ProductCatalogListItemView(Context);
		}

		/// <summary>
		/// The set is created on the row view, so the bindings follow whatever item the row
		/// currently holds.
		/// </summary>
		protected override void CreateItemBindings(ProductCatalogListItemView listItemView)
		{
			var set = listItemView.CreateBindingSet<RenderableListItemView, ProductCatalogListItemViewModel>();

			set.Bind(listItemView.Controls.AddButtonView)
				.For(view => view.Text)
				.To(vm => vm.AddButtonTitle)
				.OneWay();

			set.Bind(listItemView.Controls.AddButtonView)
				.For(nameof(Button.Click))
				.To(vm => vm.AddButtonTappedCommand)
				.OneWay();

			set.Bind(listItemView.Controls.AddButtonView)
				.For(view => view.Enabled)
				.To(vm => vm.AddButtonEnabled)
				.OneWay();

			set.Bind(listItemView.Controls.PlusButtonView)
				.For(view => view.Text)
				.To(vm => vm.PlusButtonTitle)
				.OneWay();

			set.Bind(listItemView.Controls.PlusButtonView)
				.For(nameof(Button.Click))
				.To(vm => vm.PlusButtonTappedCommand)
				.OneWay();

			set.Bind(listItemView.Controls.MinusButtonView)
				.For(view => view.Text)
				.To(vm => vm.MinusButtonTitle)
				.OneWay();

			set.Bind(listItemView.Controls.MinusButtonView)
				.For(nameof(Button.Click))
				.To(vm => vm.MinusButtonTappedCommand)
				.OneWay();

			// Quantity goes through the custom "ValidatedString" target. As the binding is one
			// way, text typed into the field is not written back to Quantity by this binding.
			set.Bind(listItemView.Controls.QuantityEditView)
				.For("ValidatedString")
				.To(vm => vm.Quantity)
				.OneWay();

			set.Bind(listItemView.Controls.UnitLabelView)
				.For(view => view.Text)
				.To(vm => vm.UnitLabel)
				.OneWay();

            set.Apply();
		}
	}
}

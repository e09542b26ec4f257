/*
 * A product summary card inflated from its layout in the constructor: name and number labels, plus
 * an image. Each label's text and visibility both come from its string through the
 * "VisibilityString" converter. The image shows the product picture and opens a radial menu on
 * long tap. The image view is kept in a field only so Dispose can release it.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ProductCatalog
{
    [WidgetViewFor(typeof(ProductSummaryViewModel))]
	public class ProductSummaryView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
	{
		private readonly View _productImageView;

		public ProductSummaryView(Context context) : base(context)
		{
			Inflate(Context, Resource.Layout.Widget_ProductSummary, this);
			
			// The same view that SetBindings later looks up again as an ImageView.
			_productImageView = FindViewById<View>(Resource.Id.productImage);
		}

		/// <summary>
		/// The image view is disposed when this view is disposed, so the view may be detached,
		/// attached again and reused in between.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only an explicit Dispose call passes true, so the image view is released then and
			// not from a finaliser.
			if (disposing)
			{
				_productImageView?.Dispose();
			}

			base.Dispose(disposing);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var productNameLabel = FindViewById<TextView>(Resource.Id.productName);
			var productNumberLabel = FindViewById<TextView>(Resource.Id.productNumber);
			var productImageView = FindViewById<ImageView>(Resource.Id.productImage);
			
			var set = this.CreateBindingSet<ProductSummaryView, ProductSummaryViewModel>();
			
			set.Bind(productNameLabel)
				.For(view => view.Text)
				.To(vm => vm.ProductName)
				.OneWay();

			// Visibility is derived from the same ProductName string through the
			// "VisibilityString" converter, so the label's visibility follows the text value.
			set.Bind(productNameLabel)
				.For(view => view.Visibility)
				.To(vm => vm.ProductName)
				.WithConversion("VisibilityString")
				.OneWay();

			set.Bind(productNumberLabel)
				.For(view => view.Text)
				.To(vm => vm.ProductNumber)
				.OneWay();
			
			set.Bind(productNumberLabel)
				.For(view => view.Visibility)
				.To(vm => vm.ProductNumber)
				.WithConversion("VisibilityString")
				.OneWay();

            set.Bind(productImageView)
               .For("CrossImage")
               .To(vm => vm.ProductImage)
               .OneWay();

            // A long press on the image runs OpenRadialMenuCommand through the custom
            // "RadialMenuOnLongTap" target.
            set.Bind(productImageView)
               .For("RadialMenuOnLongTap")
               .To(vm => vm.OpenRadialMenuCommand)
               .OneWay();

            set.Apply();
		}
	}
}

/*
 * A product catalogue row that inflates its controls layout without a parent and sets it as the
 * row's only child. Controls exposes the buttons and fields that ProductCatalogListView binds.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using DorvaLin.Android.Core.Rendering.View.List;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ProductCatalog
{
	public class ProductCatalogListItemView : RenderableListItemView
	{
		public ProductCatalogListItemControls Controls { get; }
		
		public ProductCatalogListItemView(Context context) : base(context)
		{
			var inflater = LayoutInflater.From(Context);

			Controls = (ProductCatalogListItemControls)inflater.Inflate(
				Resource.Layout.Widget_Internal_ProductCatalogListItemControls, null);
			// The container is labelled with a fixed tag string.
			Controls.Tag = "ListItemControlsContainer";

			SetChildren(new global::Android.Views.View[] { Controls });
		}
	}
}

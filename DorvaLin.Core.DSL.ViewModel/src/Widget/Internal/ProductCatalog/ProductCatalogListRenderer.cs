/*
 * Supplies list-level settings for the product catalog: the form record background, an estimated
 * item height of 350, and a new ProductCatalogListItemRenderer for every item.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
	public class ProductCatalogListRenderer : IListRenderer
	{
		public Color BackgroundColor => Colors.FormRecordBackground;

		public double? EstimatedItemHeight => 350;

		public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
		{
			return new ProductCatalogListItemRenderer();
		}
	}
}

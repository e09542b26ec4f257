/*
 * Supplies a product of type Gw with no version set.
 */
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
	public class GwProductProvider : IProductProvider
	{
		public Product Product { get; } = new Product(XrmProduct.Gw);
	}
}

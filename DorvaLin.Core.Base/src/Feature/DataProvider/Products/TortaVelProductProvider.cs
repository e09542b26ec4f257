/*
 * Supplies a product of type TortaVel with no version set.
 */
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
	public class TortaVelProductProvider : IProductProvider
	{
		public Product Product { get; } = new Product(XrmProduct.TortaVel);
	}
}

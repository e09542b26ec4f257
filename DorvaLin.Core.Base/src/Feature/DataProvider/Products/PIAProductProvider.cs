using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
	/// <summary>
	/// The PIA product, as the gW and TortaVel providers beside it name theirs (registered by 014's PIAApp).
	/// </summary>
	public class PIAProductProvider : IProductProvider
	{
		public Product Product { get; } = new Product(XrmProduct.PIA);
	}
}

/*
 * Partial interface exposing the configured Product.
 */
namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
	public partial interface IProductProvider
	{
		Product Product { get; }
	}
}

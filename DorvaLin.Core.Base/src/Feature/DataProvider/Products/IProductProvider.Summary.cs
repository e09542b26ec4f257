namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
    /// <summary>
    /// Gives the product variant that feature rules can check.
    /// </summary>
    public partial interface IProductProvider
    {
    }
}

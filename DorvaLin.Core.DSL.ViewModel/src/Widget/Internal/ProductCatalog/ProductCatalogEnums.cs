/*
 * Declares product catalog enums: hints and item associations distinguish one position from
 * several, and sources cover all products, view content or favorites.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public enum ProductCatalogHintMessageType
    {
        AlreadyContainedInOnePosition,
        AlreadyContainedInMoreThanOnePosition
    }

    public enum ProductCatalogListItemAssociation
    {
        NoPosition,
        SinglePosition,
        MultiplePositions
    }

    public enum ProductCatalogSourceType
    {
        AllProducts,
        ViewContent,
        FavoritesContent
    }
}

/*
 * Declares a mass data context item with object type, paging and search location whose source can
 * be switched between all products, a named view and favorites, each loaded asynchronously.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public interface IProductCatalogContextItem : IMassDataContextItemWithObjectType, IMassDataContextItemWithPaging, IMassDataContextItemWithSearchLocation
    {
        ICoreDataObject OpportunityCoreDataObject { get; }

        bool PagingEnabled { get; }

        Task LoadAllProductsAsync();

        Task LoadProductViewAsync(GUID viewGuid, string viewName);

        Task LoadFavoriteProductsAsync();

        event System.EventHandler SourceChanging;

    }
}

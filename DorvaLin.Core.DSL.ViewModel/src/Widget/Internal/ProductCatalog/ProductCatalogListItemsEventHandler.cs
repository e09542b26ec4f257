/*
 * Declares a callback receiving a sequence of product catalog list items.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public delegate void ProductCatalogListItemsEventHandler(
        IEnumerable<ProductCatalogListItemViewModel> items);
}

using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal.ProductCatalog
{
    /// <summary>
    /// The products of the catalog to pick opportunity positions from.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.ProductCatalogList")]
    public class ProductCatalogListDefinition : ListBaseDefinition
    {
    }
}

/*
 * Describes the product catalog list as a list definition, so it inherits the virtual EntryAction
 * from ListBaseDefinition and adds a mass data source and a caption.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal.ProductCatalog
{
    /// <summary>
    /// The products of the catalog to pick opportunity positions from.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.internal.ProductCatalogList")]
    public class ProductCatalogListDefinition : ListBaseDefinition, IMassDataViewerDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public MassDataContextItemProperty DataSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    /// <summary>
    /// An embedded list filtered by the search field of the form.
    /// </summary>
    public interface ISearchListDefinition : IEmbeddedListDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.base.SearchList")]
    public class SearchListDefinition : EmbeddedListDefinition, ISearchListDefinition
    {
    }

    /// <summary>
    /// The positions of a receipt.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.opportunity.ReceiptPositionsList")]
    public class ReceiptPositionsListDefinition : ListBaseDefinition, ICaptionedItemDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch
{
    /// <summary>
    /// The smart search across the object types the server indexes.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.search.SmartSearch")]
    public class SmartSearchWidgetDefinition : WidgetDefinition
    {
    }

    /// <summary>
    /// The results of the smart search as a table; its child shows each result.
    /// </summary>
    public interface ISmartSearchTableDefinition : IWidgetDefinition, ISingleChildOwnerWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.search.SmartSearchTable")]
    public class SmartSearchTableDefinition : WidgetDefinition, ISmartSearchTableDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "child")]
        public IBaseWidgetDefinition Child { get; set; }
    }
}

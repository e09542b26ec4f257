using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.PicassoSearch
{
    /// <summary>
    /// The layout of the search page: the search field and the blocks of results.
    /// </summary>
    public interface IPicassoSearchLayoutDefinition : IContainerDefinition
    {
    }

    /// <summary>
    /// A block of records the server suggests, from the suggestion module ModuleId.
    /// </summary>
    public interface ISuggestedRecordsDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        string ModuleId { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.search.PicassoSearchLayout")]
    public class PicassoSearchLayoutDefinition : WidgetDefinition, IPicassoSearchLayoutDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.search.SuggestedRecords")]
    public class SuggestedRecordsDefinition : WidgetDefinition, ISuggestedRecordsDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "moduleId")]
        public string ModuleId { get; set; }
    }
}

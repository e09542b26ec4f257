/*
 * Describes the table widget "smartdesign.base.Table" with an entry action, a data source and a
 * caption, each bound to its definition key by the property attribute. Unlike the list definitions
 * shown, it derives directly from WidgetDefinition.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.Table")]
    public class TableDefinition : WidgetDefinition, ITableDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "entryAction")]
        public ActionProperty EntryAction { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public MassDataContextItemProperty DataSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

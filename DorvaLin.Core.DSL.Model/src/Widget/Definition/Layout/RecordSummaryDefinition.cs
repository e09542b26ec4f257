/*
 * Declares the record summary widget definition with three scriptable properties: a string
 * caption, a string description and an integer progress, each tagged with its lower-case
 * definition name. Both the interface and the class expose setters, and the constructor only calls
 * the base.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    public interface IRecordSummaryDefinition : IWidgetDefinition
    {
        ScriptableProperty<string> Caption { get; set; }
        ScriptableProperty<string> Description { get; set; }
        ScriptableProperty<int> Progress { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.RecordSummary")]
    public class RecordSummaryDefinition : WidgetDefinition, IRecordSummaryDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public ScriptableProperty<string> Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "description")]
        public ScriptableProperty<string> Description { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "progress")]
        public ScriptableProperty<int> Progress { get; set; }

        public RecordSummaryDefinition() : base()
        {
        }
    }
}

/*
 * Widget contract with scriptable caption and description text and a scriptable integer progress
 * value, each wrapped in ScriptableProperty.
 */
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
}

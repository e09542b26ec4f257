using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// Base of the widget definitions: a name and the conditions for visibility, enablement and
    /// read-only, all read from the widget's JSON by the widget loader.
    /// </summary>
    public abstract class WidgetDefinition : IWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "name")]
        public string Name { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "visibility")]
        public ConditionProperty Visibility { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "enablement")]
        public ConditionProperty Enablement { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "readOnly")]
        public ConditionProperty ReadOnly { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "focus")]
        public bool Focus { get; set; }
    }
}

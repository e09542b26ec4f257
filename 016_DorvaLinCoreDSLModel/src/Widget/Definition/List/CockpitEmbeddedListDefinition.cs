using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    /// <summary>
    /// The embedded list a cockpit section shows for one object type.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.cockpit.CockpitEmbeddedList")]
    public class CockpitEmbeddedListDefinition : EmbeddedListDefinition
    {
    }
}

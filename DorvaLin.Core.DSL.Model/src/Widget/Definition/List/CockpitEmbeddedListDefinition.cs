using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    /// <summary>
    /// The embedded list a cockpit section shows for one object type.
    /// </summary>
    [WidgetDefinitionFullName("dorvalin.cockpit.CockpitEmbeddedList")]
    public class CockpitEmbeddedListDefinition : EmbeddedListDefinition
    {
        /// <summary>
        /// A section lists up to ten of the day's records, then its entry for the rest.
        /// </summary>
        public CockpitEmbeddedListDefinition()
        {
            MaxItemsShown = 10;
        }
    }
}

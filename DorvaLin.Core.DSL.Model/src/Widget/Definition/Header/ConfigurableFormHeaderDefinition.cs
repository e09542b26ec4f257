/*
 * Describes a form header built from freely chosen child widgets, tied to the
 * "smartdesign.base.FormHeader" name.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    /// <summary>
    /// A form header made of freely arranged widgets (titles, toolbars).
    /// </summary>
    public interface IConfigurableFormHeaderDefinition : IFormHeaderDefinition, IContainerDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.base.FormHeader")]
    public class ConfigurableFormHeaderDefinition : WidgetDefinition, IConfigurableFormHeaderDefinition
    {
        /// <summary>
        /// Starts as an empty list, so a header with no configured children yields zero items
        /// rather than null, unless null is assigned.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; } = new List<IBaseWidgetDefinition>();
    }
}

/*
 * Describes a vertical layout holding children and a list of integer ratios.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [WidgetDefinitionFullName("smartdesign.base.VerticalLayout")]
    public class VerticalLayoutDefinition : WidgetDefinition, IVerticalLayoutDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "ratio")]
        public IList<int> Ratio { get; set; }

        /// <summary>
        /// Unlike in HorizontalLayoutDefinition, Children starts as an empty list and is null only
        /// if null is assigned; Ratio still starts null.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; } = new List<IBaseWidgetDefinition>();
    }
}

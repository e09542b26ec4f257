/*
 * Describes a z layout with children, a minimum column width and a fixedColumns flag.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [WidgetDefinitionFullName("smartdesign.base.ZLayout")]
    public class ZLayoutDefinition : WidgetDefinition, IZLayoutDefinition
    {
        /// <summary>
        /// Plain int and bool, so an unset definition reads width 0 and FixedColumns false;
        /// Children stays null until assigned.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "minimumColumnWidth")]
        public int MinimumColumnWidth { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "fixedColumns")]
        public bool FixedColumns { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }
}

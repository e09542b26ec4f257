/*
 * Describes one layout column with a single integer ratio, width limits, children and an auto-hide
 * mode.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [WidgetDefinitionFullName("smartdesign.base.LayoutColumn")]
    public class LayoutColumnDefinition : WidgetDefinition, ILayoutColumnDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "ratio")]
        public int Ratio { get; set; }

        /// <summary>
        /// A plain int that reads 0 when unset, while MaxWidth below is nullable, so an absent
        /// maximum stays null rather than 0.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "minWidth")]
        public int MinWidth { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "maxWidth")]
        public int? MaxWidth { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}

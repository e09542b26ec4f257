/*
 * Describes the component switcher, which holds two widget definitions under the keys
 * "smallContent" and "child". Each is typed as IBaseWidgetDefinition, so any widget definition
 * fits.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [WidgetDefinitionFullName("smartdesign.base.ComponentSwitcher")]
    public class ComponentSwitcherDefinition : WidgetDefinition, IComponentSwitcherDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "smallContent")]
        public IBaseWidgetDefinition SmallContent { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "child")]
        public IBaseWidgetDefinition Child { get; set; }
    }
}

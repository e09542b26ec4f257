/*
 * Describes a birthday list as an embedded list, inheriting all of its settings and its entry
 * action, and adds one ShowMode setting.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.BirthdayList")]
    public class BirthdayListDefinition : EmbeddedListDefinition, IBirthdayListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "showMode")]
        public ShowMode ShowMode { get; set; }
    }
}

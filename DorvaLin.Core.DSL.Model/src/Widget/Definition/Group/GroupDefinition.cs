/*
 * Describes a captioned group that owns both child widgets and a list of actions.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Group
{
    [WidgetDefinitionFullName("smartdesign.base.Group")]
    public class GroupDefinition : WidgetDefinition, IGroupDefinition
    {
        /// <summary>
        /// Actions and Children both stay null until assigned, so code walking the widget tree must
        /// allow for a null Children list.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "actions")]
        public IList<ActionProperty> Actions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

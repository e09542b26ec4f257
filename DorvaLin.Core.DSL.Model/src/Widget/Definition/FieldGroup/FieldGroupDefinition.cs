/*
 * Describes a captioned field group with its actions and a switch for field captions; unlike
 * GroupDefinition, it holds no Children list.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup
{
    [WidgetDefinitionFullName("smartdesign.base.FieldGroup")]
    public class FieldGroupDefinition : WidgetDefinition, IFieldGroupDefinition
    {
        /// <summary>
        /// A plain bool, so the flag reads false when the definition does not set it.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "showFieldCaptions")]
        public bool ShowFieldCaptions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "actions")]
        public IList<ActionProperty> Actions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

/*
 * Describes a smart search field with a caption and its relevant object types, kept as a list of
 * ObjectTypeProperty.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    [WidgetDefinitionFullName("smartdesign.base.SmartSearchField")]
    public class SmartSearchFieldDefinition : WidgetDefinition, ISmartSearchFieldDefinition
    {
        /// <summary>
        /// A list, so several object types can be given. It has no initializer, so it starts as
        /// null rather than empty.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "relevantObjectTypes")]
        public IList<ObjectTypeProperty> RelevantObjectTypes { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

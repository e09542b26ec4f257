/*
 * Describes the link hierarchy widget: an editable flag, the link attribute as a plain string and
 * a caption, each mapped to the definition key in its attribute.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Parents
{
    [WidgetDefinitionFullName("smartdesign.base.LinkHierarchy")]
    public class LinkHierarchyDefinition : WidgetDefinition, ILinkHierarchyDefinition
    {
        /// <summary>
        /// As a bool it cannot tell unset from false.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "editable")]
        public bool Editable { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "linkAttribute")]
        public string LinkAttribute { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

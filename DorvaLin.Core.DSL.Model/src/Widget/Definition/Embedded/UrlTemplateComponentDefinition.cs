using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    /// <summary>
    /// A web page given by a URL template whose placeholders are filled from the input fields.
    /// </summary>
    public abstract class UrlTemplateComponentDefinition : WidgetDefinition, IUrlTemplateComponentDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "url")]
        public string Url { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "inputFields")]
        public IList<string> InputFields { get; set; }
    }
}

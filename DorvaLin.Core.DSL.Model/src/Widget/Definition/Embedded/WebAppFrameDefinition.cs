/*
 * Describes a frame hosting a web app. It sets the URL to load, input fields, a product key, a
 * height, whether REST is enabled, whether to open in a new tab, and a caption.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    [WidgetDefinitionFullName("smartdesign.base.WebAppFrame")]
    public class WebAppFrameDefinition : WidgetDefinition, IWebAppFrameDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "restEnabled")]
        public bool RestEnabled { get; set; }

        /// <summary>
        /// A ScriptableProperty&lt;string&gt;, unlike the plain string Url of
        /// UrlTemplateComponentDefinition, which this class does not derive from.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "url")]
        public ScriptableProperty<string> Url { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "inputFields")]
        public IList<string> InputFields { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "productKey")]
        public string ProductKey { get; set; }

        /// <summary>
        /// Kept as a string, so no unit or number format is checked here.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "height")]
        public string Height { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "openInNewTab")]
        public bool OpenInNewTab { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

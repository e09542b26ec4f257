/*
 * Describes a web widget. It has an app id and a widget id, a WebAppStateProperty, a REST switch,
 * a product key, its size and a caption.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    [WidgetDefinitionFullName("smartdesign.base.WebWidget")]
    public class WebWidgetDefinition : WidgetDefinition, IWebWidgetDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "appId")]
        public string AppId { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "widgetId")]
        public string WidgetId { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "state")]
        public WebAppStateProperty State { get; set; }

        /// <summary>
        /// RestEnabled and ProductKey have the same names and types as in WebAppFrameDefinition,
        /// though the two classes share no base beyond WidgetDefinition.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "restEnabled")]
        public bool RestEnabled { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "productKey")]
        public string ProductKey { get; set; }

        /// <summary>
        /// Height and Width are strings, not numbers, so whatever form a definition gives passes
        /// through unchanged here.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "height")]
        public string Height { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "width")]
        public string Width { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}

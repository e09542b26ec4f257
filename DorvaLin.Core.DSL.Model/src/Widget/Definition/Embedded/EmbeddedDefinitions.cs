/*
 * Two widgets built on UrlTemplateComponentDefinition, so both inherit its caption, URL template
 * and input fields. The resource viewer adds members for where its HTML resource is found.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    /// <summary>
    /// Shows an HTML resource that comes with the app.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.ResourceHtmlViewer")]
    public class ResourceHtmlViewerDefinition : UrlTemplateComponentDefinition
    {
        /// <summary>
        /// Path and name are plain strings, read together with ResourceAssembly to point at the
        /// resource.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "resourcePath")]
        public string ResourcePath { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "resourceName")]
        public string ResourceName { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "resourceAssembly")]
        public AssemblyProperty ResourceAssembly { get; set; }
    }

    /// <summary>
    /// Shows a survey page.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.survey.SurveyView")]
    public class SurveyViewDefinition : UrlTemplateComponentDefinition
    {
    }
}

using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Report
{
    /// <summary>
    /// Shows a generated report.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.report.ReportViewer")]
    public class ReportViewerDefinition : WidgetDefinition
    {
    }
}

/*
 * Report types for file, web URL and JSON, and a report viewer widget that may open the report
 * externally, asynchronously.
 */
using DorvaLin.Core.Framework.Widget;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Report
{
    public enum ReportType { File, WebUrl, Json }

    public interface IReportViewerViewModel : IWidgetViewModel
    {
        bool CanOpenExternally { get; }
        Task OpenExternallyAsync();
    }
}

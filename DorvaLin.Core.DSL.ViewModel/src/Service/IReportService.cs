using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IReportService
    {
        /// <summary>
        /// This method should extract the if the report is an online-report and which FormGUID and MasterGUID it has.
        /// </summary>
        Task<string> ExtractOnlineReportUrlAsync(ICrossPlatformFile reportFile);

        /// <summary>
        /// Prepares the viewer file for new-style reports.
        /// </summary>
        Task<ICrossPlatformFile> PrepareNewItdReportViewer();

        Task<JsonReport> GetNewItdReportFromFile(ICrossPlatformFile reportFile);
       
        /// <summary>
        /// Determines the report kind from the file before it is opened.
        /// </summary>
        Task<ReportType> GetReportType(ICrossPlatformFile reportFile);
    }
}

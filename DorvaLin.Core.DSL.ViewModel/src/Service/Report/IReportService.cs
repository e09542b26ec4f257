/*
 * Fetches report content either for a view or for a data object rendered with a template, both
 * identified by GUIDs and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;

namespace DorvaLin.Core.DSL.ViewModel.Service.Report
{
    public interface IReportService
    {
        Task<ReportContent> GetViewReportAsync(GUID viewGuid, CancellationToken cancellationToken = default(CancellationToken));

        Task<ReportContent> GetTemplatedReportAsync(GUID dataObjectGuid, GUID templateGuid, CancellationToken cancellationToken = default(CancellationToken));
    }
}

/*
 * Choices for sending crash reports, with values fixed explicitly from 0 to 2.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.CrashReporting
{
    public enum CrashReportSendResponse
    {
        Always = 0,
        Once = 1,
        No = 2
    }
}

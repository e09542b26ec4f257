/*
 * Wraps a ReportContent so it can be passed wherever an IFormParameter is expected.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Report
{
	using Framework.Form;
	using Service.Report.Content;

	public class ReportFormParameter : IFormParameter
	{
		public ReportContent ReportContent { get; }

		public ReportFormParameter(ReportContent reportContent)
		{
			ReportContent = reportContent;
		}
	}
}

/*
 * A standalone form context holding only a settable auto-open flag; the survey action group reads
 * that flag from the parameter type instead.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Survey
{
	public class SurveyRecordFormContext : IStandaloneFormContext
	{
		public bool OpenSurveyAutomatically { get; set; }
	}
}

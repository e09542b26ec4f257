/*
 * A record-form parameter with an extra flag; when a form's parameters carry it set to true,
 * SurveyActionGroupViewModel opens the survey as soon as its context is applied.
 */
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Survey
{
	public class SurveyRecordFormParameter : OpenRecordFormParameter
	{
		public bool OpenSurveyAutomatically { get; set; }
	}
}

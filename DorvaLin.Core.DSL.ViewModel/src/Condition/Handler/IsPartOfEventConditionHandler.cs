/*
 * Condition handler that returns false for every form and widget, so anything gated on it is
 * treated as not part of an event.
 */
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
	[Framework.Condition.HandlerForCondition("de.zaldetor.smartdesign.app.appointment.gw.conditions.IsPartOfEventCondition")]
	public class IsPartOfEventConditionHandler : IConditionHandler
	{
		public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			return false;
		}
	}
}

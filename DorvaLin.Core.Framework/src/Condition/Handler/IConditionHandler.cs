/*
 * Declares a condition that evaluates to true or false for a source form and widget.
 */
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Condition.Handler
{
	public interface IConditionHandler
	{
		bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget);
	}
}

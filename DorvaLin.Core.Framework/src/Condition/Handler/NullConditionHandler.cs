/*
 * Handler returned for condition ids with no registered handler type. It always answers false and
 * ignores the form and widget.
 */
namespace DorvaLin.Core.Framework.Condition.Handler
{
    using DorvaLin.Core.Framework.Form;
    using DorvaLin.Core.Framework.Widget;

    public class NullConditionHandler : IConditionHandler
    {
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return false;
        }
    }
}

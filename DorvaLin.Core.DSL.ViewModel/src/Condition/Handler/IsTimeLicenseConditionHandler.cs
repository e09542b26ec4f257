/*
 * Handler for the time license condition that returns false for every form and widget and reads
 * neither argument.
 */
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.appointment.gw.conditions.IsTimeLicenseCondition")]
    public class IsTimeLicenseConditionHandler : IConditionHandler
    {
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Null arguments therefore also give false.
            return false;
        }
    }
}

/*
 * Handler for the external appointment participants condition that always answers false, whatever
 * form or widget is passed.
 */
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.appointment.gw.conditions.HasExternalParticipantsCondition")]
    public class AppointmentHasExternalParticipantsConditionHandler : IConditionHandler
    {
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Neither argument is read, so null inputs also give false.
            return false;
        }
    }
}

/*
 * Carries one flag, fixed at construction, telling whether form events were executed.
 */
namespace DorvaLin.Core.Framework.Form
{
    public class FormEventExecutionResult
    {
        public bool EventsExecuted { get; }

        public FormEventExecutionResult(
            bool eventsExecuted)
        {
            this.EventsExecuted = eventsExecuted;
        }
    }
}

/*
 * Handler bound to the literal condition identifier "false"; it returns false for any form and
 * widget, including null ones.
 */
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("false")]
    public class ConstantFalseConditionHandler : IConditionHandler
    {
        /// <inheritdoc />
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return false;
        }
    }
}

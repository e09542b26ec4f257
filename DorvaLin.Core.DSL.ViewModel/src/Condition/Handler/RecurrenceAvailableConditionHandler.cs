/*
 * Reports whether the primary data object of a form offers recurrences, returning false whenever
 * anything along that path is missing.
 */
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("app.recurrences.RecurrenceIsAvailable")]
    public class RecurrenceAvailableConditionHandler : IConditionHandler
    {
        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Any primary item that exposes a data object is accepted here, not one specific item
            // type.
            if (sourceForm?.Context == null || !sourceForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItem))
                return false;

            if (contextItem.DataObject == null)
                return false;

            return contextItem.DataObject.Recurrences.Available;
        }
    }
}

/*
 * Decides whether optional positions apply to an opportunity form, based on the primary data
 * object's OPTIONALPOSITION field or the session-wide UseOptionalPositions setting.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Condition.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.opportunity.gw.conditions.UseOptionalPositionsCondition")]
    public class OpportunityOptionalPositionConditionHandler : IConditionHandler
    {
        private readonly ISession _session;

        public OpportunityOptionalPositionConditionHandler(ISession session)
        {
            _session = session;
        }

        public bool GetConditionResult(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // A missing form, a missing context or no primary DataObjectContextItem gives false.
            if (sourceForm?.Context == null || !sourceForm.Context.TryGetPrimary(out DataObjectContextItem contextItem))
                return false;

            var coreDataObject = contextItem.DataObject;

            // Edit mode
            if (coreDataObject != null)
            {
                // A missing field yields null through ?. instead of throwing.
                var isOptional = coreDataObject[(FieldName)"OPTIONALPOSITION"]?.GetValue<bool?>();
                // Because && binds tighter than ||, this means the field is true or the setting is
                // on: a null field with the setting enabled gives true.
                return isOptional != null && isOptional.Value || _session.Settings.General.UseOptionalPositions;
            }

            return false;
        }
    }
}

/*
 * Adds a takeover button beside the charge-time field of time records that copies the record's
 * actual time into charge time. The handler is matched by object type and field name rather than
 * by inspecting the field definition.
 */
using System.Linq.Expressions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public class TimeRecordCopyToChargeDurationActionButtonHandler : FieldActionButtonHandlerBase, IFieldNameBasedActionButtonHandler {
        public LorleRix.DomainEntity.ObjectTypeName ObjectTypeName => LorleRix.DomainEntity.ObjectTypeNames.TimeRecord;
        public LorleRix.DomainEntity.FieldName FieldName => LorleRix.DomainEntity.FieldNames.TimeRecord.ChargeTime;

        public override FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, IContext context) {
            return new FieldActionButtonViewModel("fieldaction_takeover", () => {
                CopyToChargeDuration(context);
                return;
            }, ActionButtonType.NextToTheLine);
        }

        /// <summary>
        /// The record is looked up from the context on each click, so the button works on whatever
        /// primary object the context holds at that moment.
        /// </summary>
        private void CopyToChargeDuration(IContext context) {
            ICoreDataObject coreDataObject = GetPrimaryCoreDataObject(context);
            // A missing record or empty actual time leaves charge time unchanged; for example, an
            // actual time of 1.5 sets charge time to 1.5.
            decimal? actualTime = coreDataObject?[LorleRix.DomainEntity.FieldNames.TimeRecord.ActualTime].GetValue<decimal?>();
            if (actualTime == null) {
                return;
            }
            coreDataObject[LorleRix.DomainEntity.FieldNames.TimeRecord.ChargeTime].SetValue(actualTime.Value);
        }
    }
}

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    /// <summary>
    /// Adds a button to the time record's charge-time field that copies the actual time into the
    /// charge time (the extension form of TimeRecordCopyToChargeDurationActionButtonHandler).
    /// </summary>
    public class TimeRecordChargeDurationFieldWidgetExtension : IFieldWidgetExtension
    {
        private ICoreDataObject _coreDataObject;

        public static bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition) =>
            objectTypeDefinition.ObjectType.Name == ObjectTypeNames.TimeRecord &&
            fieldDefinition.FieldName == FieldNames.TimeRecord.ChargeTime;

        public TimeRecordChargeDurationFieldWidgetExtension(FieldWidgetExtensionParameters parameters)
        {
            parameters.FieldViewModel.AddActionButton(new FieldActionButtonViewModel("fieldaction_takeover", CopyToChargeDuration, ActionButtonType.NextToTheLine));
        }

        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
        }

        public void OnFieldDetached()
        {
            _coreDataObject = null;
        }

        private void CopyToChargeDuration()
        {
            decimal? actualTime = _coreDataObject?[FieldNames.TimeRecord.ActualTime].GetValue<decimal?>();
            // An empty actual time, or no attached record, leaves the charge time unchanged rather
            // than clearing it.
            if (actualTime == null)
            {
                return;
            }

            _coreDataObject[FieldNames.TimeRecord.ChargeTime].SetValue(actualTime.Value);
        }
    }
}

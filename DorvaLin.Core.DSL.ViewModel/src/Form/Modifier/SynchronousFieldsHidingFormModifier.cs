/*
 * In edit mode on ADDRESS record forms, removes the boolean field widgets that are bound to either
 * of two synchronization field names.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class SynchronousFieldsHidingFormModifier : FormModifier
    {
        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            if (formViewModel.Mode == FormState.Edit &&
                formViewModel.IsRecordForm("ADDRESS"))
            {
                HideSynchronousFieldsWidget(formViewModel);
            }
        }

        private void HideSynchronousFieldsWidget(IFormViewModel formViewModel)
        {
            formViewModel.RemoveMatchingWidget(IsSynchronousFieldsField);
        }

        /// <summary>
        /// Only a BooleanFieldViewModel can match. A non-field definition or a missing Ref gives a
        /// null name, which matches neither name.
        /// </summary>
        private bool IsSynchronousFieldsField(IWidgetViewModel widgetViewModel)
        {
            if (widgetViewModel is not BooleanFieldViewModel booleanField)
            {
                return false;
            }

            var fieldName = (booleanField.BaseDefinition as IFieldWidgetDefinition)?.Ref?.Name;
            // Comparison is exact and case-sensitive on the two field names as written.
            return fieldName == "GWKEEPCONTACTSYNCHRON" ||
                   fieldName == "KEEPFIELDSSYCHRONIZED";
        }
    }
}

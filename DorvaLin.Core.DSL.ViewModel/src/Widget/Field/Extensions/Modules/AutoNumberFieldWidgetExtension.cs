/*
 * Adds an action button that fills a string field with a backend-generated auto-number, but only
 * for the field the object type names as its auto-number field. Pressing the button asks the
 * backend for a number for the attached record's object type and writes it into that field.
 * OnFieldAttached and OnFieldDetached track the current record, and while none is attached the
 * button does nothing. Backend failures show an error dialog instead of changing the field.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    public class AutoNumberFieldWidgetExtension : IFieldWidgetExtension
    {
        private readonly IBackend _backend;
        private readonly IDialogManager _dialogManager;
        private ICoreDataObject _coreDataObject;

        public static bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            // A field qualifies only if it is a String field, the object type names a non-empty
            // auto-number field, and the two names are equal; for example, a String field "Code"
            // on a type whose AutoNumberField is "Code".
            return fieldDefinition.FieldType == FieldType.String &&
                   !string.IsNullOrEmpty((string) objectTypeDefinition.AutoNumberField) &&
                   fieldDefinition.FieldName.Equals(objectTypeDefinition.AutoNumberField);
        }

        public AutoNumberFieldWidgetExtension(IFeatureSet featureSet, IBackend backend, IDialogManager dialogManager, FieldWidgetExtensionParameters parameters)
        {
            _backend = backend;
            _dialogManager = dialogManager;

            // If the feature is unavailable or the view model has no value editor, no button is
            // added, though attach and detach still track the record.
            if (!featureSet.AutoNumberGeneration.IsAvailable || !(parameters.FieldViewModel is IFieldWithValueEditorViewModel))
                return;

            AddActionButton(parameters.FieldViewModel, parameters.DefaultFieldDefinition.FieldName);
        }

        private void AddActionButton(IExtensibleFieldViewModel fieldViewModel, FieldName fieldName)
        {
            async Task action()
            {
                await GenerateAutoNumberAsync(fieldViewModel, fieldName);
            }

            var button = new FieldActionButtonViewModel("widget_fields_autonumber", new AsyncCommand(action), ActionButtonType.NextToTheLine);
            fieldViewModel.AddActionButton(button);
        }

        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
        }

        public void OnFieldDetached()
        {
            _coreDataObject = null;
        }

        private async Task GenerateAutoNumberAsync(IExtensibleFieldViewModel fieldViewModel, FieldName fieldName)
        {
            if (_coreDataObject is null)
                return;
            // Captures the record at click time so the check after the await can tell whether it
            // was detached or replaced during the backend call.
            var coreDataObject = _coreDataObject;

            await fieldViewModel.ProgressTracker.ExecuteAsync(async () =>
            {
                try
                {
                    var autoNumber = await _backend.GenerateAutoNumber(coreDataObject.ObjectTypeName, fieldName);
                    // A null reply, or a record detached meanwhile, leaves the field's current value untouched.
                    if (!(autoNumber is null) && ReferenceEquals(_coreDataObject, coreDataObject))
                        coreDataObject[fieldName].SetValue(autoNumber.Value);
                }
                catch (BackendException ex)
                {
                    // A missing connection gets a specific message and any other BackendException
                    // gets a generic one; other exception types are not caught here.
                    string message = ex is LorleRix.Backend.Exceptions.NoConnectionException ? Strings.ErrorMessageRequireInternetConnection : Strings.ErrorMessageUnknownError;

                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, message);
                }
            });
        }
    }
}

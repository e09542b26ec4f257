/*
 * Offers a formatted version of a phone or fax number typed into an editable address field, using
 * the backend's phone formatting endpoint. On attach it subscribes to the field's editor, to the
 * standard address index field, and to the country field that index selects, and any relevant
 * change starts a new validation. Each validation cancels the one before it, clears the current
 * suggestion and, if the backend returns a different value, adds a warning issue and shows a
 * hidden action button. The button opens a confirmation dialog, and accepting it writes the
 * formatted value into the field. Detaching removes every subscription and the suggestion.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    public class AddressPhoneNumberFormatFieldWidgetExtension : IFieldWidgetExtension
    {
        /// <summary>
        /// Only these field names on address objects get the extension; see SupportsField.
        /// </summary>
        private static readonly HashSet<FieldName> SupportedFields = new HashSet<FieldName>
        {
            (FieldName)"PHONEFIELDSTR1",
            (FieldName)"PHONEFIELDSTR2",
            (FieldName)"PHONEFIELDSTR3",
            (FieldName)"PHONEFIELDSTR4",
            (FieldName)"PHONEFIELDSTR5",
            (FieldName)"PHONEFIELDSTR6",
            (FieldName)"PHONEFIELDSTR7",
            (FieldName)"PHONEFIELDSTR8",
            (FieldName)"PHONEFIELDSTR9",
            (FieldName)"PHONEFIELDSTR10",
            (FieldName)"FAXFIELDSTR1",
            (FieldName)"FAXFIELDSTR2",
            (FieldName)"FAXFIELDSTR3",
            (FieldName)"FAXFIELDSTR4",
            (FieldName)"FAXFIELDSTR5"
        };

        /// <summary>
        /// Added to the stored standard address index to pick the country field, so an index of 0
        /// reads Country.Index(1).
        /// </summary>
        private const int STANDARD_ADDRESS_INDEX_OFFSET = 1;

        private readonly IBackend _backend;
        private readonly ISession _session;
        private readonly IDialogManager _dialogManager;

        private readonly IFieldWithValueEditorViewModel _fieldWithValueEditor;
        private readonly IExtensibleFieldViewModel _extensibleFieldViewModel;

        private readonly FieldName _fieldName;
        private ICoreDataObject _coreDataObject;
        private ValidationIssue _validationIssue;
        /// <summary>
        /// Belongs to the latest validation run; a new run cancels it so older backend replies are
        /// ignored.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private FieldActionButtonViewModel _actionButton;
        /// <summary>
        /// Last value returned by the backend, shown in the dialog and written to the field on
        /// acceptance.
        /// </summary>
        private string _formattedValue;
        /// <summary>
        /// True while the accepted value is being written, so the editor change it causes does not
        /// start another validation.
        /// </summary>
        private bool _settingFormattedValue;

        private ICoreField _standardAddressIndexField;
        private ICoreField _standardAddressCountryField;

        public static bool SupportsField(Model.Data.IObjectTypeDefinition objectTypeDefinition,
            Model.Data.IFieldDefinition fieldDefinition)
            => objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Address &&
               SupportedFields.Contains(fieldDefinition.FieldName);

        public AddressPhoneNumberFormatFieldWidgetExtension(IServerFeatureSet serverFeatureSet, IBackend backend, ISession session, IDialogManager dialogManager, FieldWidgetExtensionParameters parameters)
        {
            _backend = backend;
            _session = session;
            _dialogManager = dialogManager;

            // When the endpoint is unavailable or the field has no value editor, the fields stay
            // null and no button is added; OnFieldAttached then does nothing, and OnFieldDetached
            // returns before touching the button.
            if (!serverFeatureSet.FormatPhoneNumberEndpoint.IsAvailable || 
                !(parameters.FieldViewModel is IFieldWithValueEditorViewModel fieldWithValueEditor)) return;

            _fieldWithValueEditor = fieldWithValueEditor;
            _extensibleFieldViewModel = parameters.FieldViewModel;
            _fieldName = parameters.DefaultFieldDefinition.FieldName;
            AddActionButton(parameters.FieldViewModel);
        }
        
        private void AddActionButton(IExtensibleFieldViewModel fieldViewModel)
        {
            // Starts hidden and is shown only by SetChangeSuggestion once a differing formatted
            // value exists.
            _actionButton = new FieldActionButtonViewModel("widget_fields_warn",
                OpenFormatSuggestionDialogAsync, ActionButtonType.AboveTheLine) { Visibility = false };
            fieldViewModel.AddActionButton(_actionButton);
        }
        
        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
            // Read-only fields are not checked at all, so no subscriptions are made for them.
            if (_fieldWithValueEditor == null || _fieldWithValueEditor.InputState != FieldInputState.Editable) return;

            _coreDataObject = coreDataObject;

            _standardAddressIndexField = _coreDataObject[FieldNames.Address.StandardAddressIndex];
            RegisterToStandardAddressIndexFieldChanges();

            // The current index decides which country field is watched; a null index leaves no
            // country field, and GetCountryCode falls back to session values.
            var addressIndex = _standardAddressIndexField.GetValue<int?>();
            RegisterToStandardAddressCountryFieldChanges(addressIndex);
            
            if (_fieldWithValueEditor.ValueEditor != null) 
                _fieldWithValueEditor.ValueEditor.ValueChanged += OnEditorValueChanged;
            // Runs a first check on the value already in the field, without awaiting it.
            ValidateFormattingAsync().Forget();
        }
        
        private void RegisterToStandardAddressIndexFieldChanges()
        {
            if (_standardAddressIndexField == null) return;
            _standardAddressIndexField.ValueChanged += OnStandardAddressIndexChanged;
        }
        
        private void UnregisterFromStandardAddressIndexFieldChanges()
        {
            if (_standardAddressIndexField == null) return;
            _standardAddressIndexField.ValueChanged -= OnStandardAddressIndexChanged;
        }

        private void OnStandardAddressIndexChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            var oldAddressIndex = eventArgs.HasOldValue ? eventArgs.GetOldValue<int?>() : default(int?);
            var newAddressIndex = _standardAddressIndexField?.GetValue<int?>();
            
            // Only a real index change moves the country subscription to the field for the new
            // index.
            if (newAddressIndex == oldAddressIndex) return;
            
            UnregisterFromStandardAddressCountryFieldChanges();
            RegisterToStandardAddressCountryFieldChanges(newAddressIndex);
            ValidateFormattingAsync().Forget();
        }

        private void RegisterToStandardAddressCountryFieldChanges(int? addressIndex)
        {
            if (_coreDataObject == null || !addressIndex.HasValue) return;
            // The country field is per address slot, chosen by the index plus the offset.
            var addressCountryFleldName = FieldNames.Address.Country.Index(addressIndex.Value + STANDARD_ADDRESS_INDEX_OFFSET);
            _standardAddressCountryField = _coreDataObject[addressCountryFleldName];
            _standardAddressCountryField.ValueChanged += OnStandardAddressCountryChanged;
        }

        private void UnregisterFromStandardAddressCountryFieldChanges()
        {
            if (_standardAddressCountryField == null) return;
            _standardAddressCountryField.ValueChanged -= OnStandardAddressCountryChanged;
            // Nulling the field makes GetCountryCode skip it until a new index registers another.
            _standardAddressCountryField = null;
        }

        private void OnStandardAddressCountryChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            var oldCountryCode = eventArgs.HasOldValue ? eventArgs.GetOldValue<string>() : default(string);
            var newCountryCode = GetCountryCode();
            
            if (newCountryCode == oldCountryCode) return;
            ValidateFormattingAsync().Forget();
        }
        
        private void OnEditorValueChanged(object sender, EventArgs eventArgs)
        {
            // Ignores the change raised by TakeOverSuggestedFormatting writing the accepted value.
            if (_settingFormattedValue) return;
            ValidateFormattingAsync().Forget();
        }

        public void OnFieldDetached()
        {
            UnregisterFromStandardAddressIndexFieldChanges();
            UnregisterFromStandardAddressCountryFieldChanges();
            _coreDataObject = null;
            if (_fieldWithValueEditor == null) return;
            if (_fieldWithValueEditor.ValueEditor != null)
                _fieldWithValueEditor.ValueEditor.ValueChanged -= OnEditorValueChanged;
            ClearChangeSuggestion();
        }

        private async Task ValidateFormattingAsync()
        {
            try
            {
                try
                {
                    // Exceptions from cancelling the previous run are swallowed so a new check can
                    // still start.
                    _cancellationTokenSource?.Cancel();
                }
                catch
                {
                }
                
                // Any older suggestion is removed first, so an empty value or a detached object
                // leaves no stale warning.
                ClearChangeSuggestion();

                if (_coreDataObject == null) return;
                var currentValue = _fieldWithValueEditor?.StringValue;
                if (string.IsNullOrEmpty(currentValue)) return;

                var cancellationTokenSource = new CancellationTokenSource();
                _cancellationTokenSource = cancellationTokenSource;
                // The token source is captured locally so this run checks its own token, not a
                // newer one stored in the field.
                var formattedValue = await (_extensibleFieldViewModel?.ProgressTracker).ExecuteAsync(() => FormatValueAsync(currentValue, cancellationTokenSource.Token));
                // A newer run has started meanwhile; dropping this result keeps a late reply from
                // replacing the current suggestion.
                if (cancellationTokenSource.IsCancellationRequested) return;
                _formattedValue = formattedValue;

                // A null or empty result, which is what FormatValueAsync gives on failure, or a
                // value equal to the input, leaves no suggestion.
                if (!string.IsNullOrEmpty(_formattedValue) && !currentValue.Equals(_formattedValue)) 
                    SetChangeSuggestion();
            }
            catch (Exception e)
            {
                // Errors are only logged, since callers start this method without awaiting it.
                VelreRa.Logging.LogManager.Get<AddressPhoneNumberFormatFieldWidgetExtension>().Error("Error formatting number.", e);
            }
        }

        private void SetChangeSuggestion()
        {
            // A suggestion already exists, so no second issue is added.
            if (_validationIssue != null) return;
            
            // The warning carries the field title and an empty message; the formatted value is
            // shown only in the dialog.
            _validationIssue = new ValidationIssue(_fieldWithValueEditor.Title, ValidationIssueLevel.Warning, string.Empty);
            _extensibleFieldViewModel?.AddValidationIssue(_validationIssue);
            _actionButton.Visibility = true;
        }

        private void ClearChangeSuggestion()
        {
            // Hidden unconditionally, then the issue is removed only if one was added.
            _actionButton.Visibility = false;

            if (_validationIssue == null) return;

            _extensibleFieldViewModel?.RemoveValidationIssue(_validationIssue);
            _validationIssue = null;
        }

        private async Task<string> FormatValueAsync(string valueToFormat, CancellationToken cancellationToken)
        {
            try
            {
                // The country code is read at call time, so a country changed since the run
                // started is used by the next run.
                var countryCode = GetCountryCode();
                var formattedValue = await _backend.FormatPhoneNumber(valueToFormat, countryCode, cancellationToken);
                return formattedValue;
            }
            catch
            {
                // that's okay
            }
            return null;
        }

        private string GetCountryCode()
        {
            // Order of preference: the watched country field, the session owner's preferred
            // country, the general default address country, then a fixed code.
            var countryCode = _standardAddressCountryField?.GetValue<string>();
            if (!string.IsNullOrEmpty(countryCode)) return countryCode;
            
            countryCode = _session.Owner.PreferredCountry;
            if (!string.IsNullOrEmpty(countryCode)) return countryCode;

            countryCode = _session.Settings.General?.DefaultAddressCountryCode;
            if (!string.IsNullOrEmpty(countryCode)) return countryCode;

            return "DE";
        }

        private async Task OpenFormatSuggestionDialogAsync()
        {
            // The message is followed by a blank line and the formatted value; only the positive
            // action writes anything.
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.FieldChangeSuggestionDialogCaption, 
                        Strings.FieldChangeSuggestionDialogPhoneNumberFormatMessage + Environment.NewLine + Environment.NewLine + _formattedValue)
                    .WithPositiveAction(Strings.DialogYesButtonText, TakeOverSuggestedFormatting)
                    .WithNegativeAction(Strings.DialogCancel)
                    .Build();

            await _dialogManager.ShowDialogAsync(dialogViewModel);
        }

        private void TakeOverSuggestedFormatting()
        {
            // A dialog accepted after detach has no object to write to.
            if (_coreDataObject == null) return;
            
            try
            {
                // The flag is cleared in finally, so a throwing SetValue cannot leave later editor
                // changes ignored.
                _settingFormattedValue = true;
                _coreDataObject[_fieldName].SetValue(_formattedValue);
                ClearChangeSuggestion();
            }
            finally
            {
                _settingFormattedValue = false;
            }
        }
    }
}

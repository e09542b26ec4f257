/*
 * Keeps the choice lists of the address term and address letter fields in step with the country of
 * the standard address and, when configured, a preferred-value field, while an address is being
 * edited. OnDataObjectSet attaches handlers only when the server offers one of the two
 * salutation-by-country endpoints, and existing records are also refreshed once straight away.
 * Each change to the standard address index, any country field or the preferred-value field runs
 * RefreshSalutationPossibleValuesAsync. That method finds the country of the selected address and
 * skips when nothing has changed since the last successful update. Otherwise it fetches values
 * from the provider and writes them into both field definitions.
 */
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Service.Suggestion;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;

using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener(FieldNames.DataObject.Name.Address, EditingOnly = true)]
    public class AddressCountryDependentSuggestionsListener : CoreDataObjectListenerBase
    {
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISession _session;
        private readonly ISalutationPossibleValuesProvider _salutationPossibleValuesProvider;

        private ICoreDataObject _coreDataObject;
        private ICoreField _preferredValueCoreField;

        /// <summary>
        /// These two fields record the inputs of the last successful update and are shared by every
        /// refresh run; they change only after the provider returns a result, so a null result is
        /// retried on the next field change.
        /// </summary>
        private string _countryOfLastSetPossibleValues = string.Empty;
        private string _preferredValueOfLastSetPossibleValues = string.Empty;

        public AddressCountryDependentSuggestionsListener(IServerFeatureSet serverFeatureSet, ISession session, 
            ISalutationPossibleValuesProvider salutationPossibleValuesProvider)
        {
            _serverFeatureSet = serverFeatureSet;
            _session = session;
            _salutationPossibleValuesProvider = salutationPossibleValuesProvider;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            base.OnDataObjectSet(coreDataObject);

            // With neither endpoint available, no handler is attached and _coreDataObject stays
            // unset, so a refresh never runs for this object.
            if (!_serverFeatureSet.GetMultipleSalutationsByCountryEndpoint.IsAvailable &&
                !_serverFeatureSet.GetSingleSalutationByCountryEndpoint.IsAvailable)
            {
                return;
            }

            _coreDataObject = coreDataObject;

            SubscribeToStandardAddressIndexFieldValueChanges(coreDataObject);

            // Missing Address or GuessSalutation settings yield null, so no preferred-value
            // handler is attached and GetAddressTermPreferredValue later returns null.
            var preferredValueFieldName = _session.Settings.General.Address?.GuessSalutation?.PreferredValueFieldName;
            if (!string.IsNullOrEmpty((string)preferredValueFieldName))
            {
                _preferredValueCoreField = _coreDataObject[preferredValueFieldName];
                _preferredValueCoreField.ValueChanged += OnFieldValueChanged;
            }

            // New objects get no immediate refresh; their lists are filled on the first relevant
            // field change.
            if (!coreDataObject.IsNew)
            {
                // The task is started without being awaited, so OnDataObjectSet returns before the
                // values arrive.
                RefreshSalutationPossibleValuesAsync().Forget();
            }
        }

        private void SubscribeToStandardAddressIndexFieldValueChanges(ICoreDataObject coreDataObject)
        {
            coreDataObject[FieldNames.Address.StandardAddressIndex].ValueChanged += OnFieldValueChanged;
            foreach (var cf in FieldNames.Address.Country.AllFieldNames)
            {
                coreDataObject[cf].ValueChanged += OnFieldValueChanged;
            }
        }

        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            eventArgs.ExecuteDeferral(RefreshSalutationPossibleValuesAsync);
        }

        private async Task RefreshSalutationPossibleValuesAsync()
        {
            var index = _coreDataObject[FieldNames.Address.StandardAddressIndex].GetValue<int?>();

            if (index == null)
            {
                return;
            }

            // The standard address index is offset by one when building the country field name,
            // e.g. index 0 reads the field from Country.Index(1).
            var countryCode = _coreDataObject[FieldNames.Address.Country.Index(index.GetValueOrDefault() + 1)]
                .GetValue<string>();

            if (string.IsNullOrWhiteSpace(countryCode))
            {
                return;
            }

            var addressTermPreferredValue = GetAddressTermPreferredValue();

            // Both inputs must match to skip; a changed preferred value with the same country
            // still fetches again.
            if (_countryOfLastSetPossibleValues == countryCode &&
                _preferredValueOfLastSetPossibleValues == addressTermPreferredValue)
            {
                return;
            }

            await SetSalutationPossibleValuesAsync(countryCode, addressTermPreferredValue);
        }

        private string GetAddressTermPreferredValue()
        {
            // Uses the database-language string of the first suggested value; when the field holds
            // no suggested value or it is empty, the plain string value is used instead.
            var preferredValue =
                _preferredValueCoreField?.GetValue<ISuggestedValue>()?.Values?.FirstOrDefault()?
                    .GetDatabaseLanguageValue<string>();
            if (preferredValue == null)
            {
                return _preferredValueCoreField?.GetValue<string>();
            }

            return preferredValue;
        }

        private async Task SetSalutationPossibleValuesAsync(string countryCode, string preferredValue)
        {
            var possibleValues = await _salutationPossibleValuesProvider.GetPossibleValues(countryCode,
                preferredValue);

            // A null result leaves the field definitions and the last-set state untouched.
            if (possibleValues == null)
            {
                return;
            }

            SetPossibleValues(FieldNames.Address.AddressTerm, possibleValues.AddressTermPossibleValues);
            SetPossibleValues(FieldNames.Address.AddressLetter, possibleValues.AddressLetterPossibleValues);

            _countryOfLastSetPossibleValues = countryCode;
            _preferredValueOfLastSetPossibleValues = preferredValue;
        }

        private void SetPossibleValues(FieldName fieldName, PossibleValues possibleValues)
        {
            var coreField = _coreDataObject[fieldName];
            // A new PossibleValues built from the provider's one is assigned, and
            // TriggerInputStateChanged then announces the changed definition.
            coreField.MutableDefinition.PossibleValues = new PossibleValues(possibleValues);
            coreField.TriggerInputStateChanged();
        }
    }
}

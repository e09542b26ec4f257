/*
 * Keeps an address's gender, address term and address letter in step with its name fields while it
 * is being edited. A change to the name, first name, gender, name prefix, standard address index
 * or the standard address's country starts a backend guess of gender and salutation. Every field
 * whose value differs is then written, and a notification lists the captions of those fields. The
 * backend speaks in fixed gender codes, so MapValues builds _genderValues, which pairs each code
 * with the database value at the same position in the gender field. While a request runs, the
 * three target fields are disabled and _fieldsChanging blocks any second request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CSharp.RuntimeBinder;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Storage.Database;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener(FieldNames.DataObject.Name.Address, EditingOnly = true)]
	public class AddressNameAndGenderListener : AddressFieldListenerBase
	{
		/// <summary>
		/// Country fields are numbered one higher than the standard address index.
		/// </summary>
		private const int STANDARD_ADDRESS_INDEX_OFFSET = 1;
		
		private readonly IBackend _backend;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IFeatureSet _featureSet;
		private readonly ISession _session;

		/// <summary>
		/// Backend gender code mapped to the database value of the gender field's possible value at
		/// the same position. It is null until MapValues runs, and empty when the counts did not
		/// match.
		/// </summary>
		private Dictionary<string, string> _genderValues;
		/// <summary>
		/// DoCalculationAsync returns at once while this is true, so a change arriving during a
		/// pending request starts no second one.
		/// </summary>
		private bool _fieldsChanging;
		/// <summary>
		/// The standard address index whose country field was last subscribed. It lets
		/// HandleStandardAddressChange detach the old country field after the index field already
		/// holds the new value.
		/// </summary>
		private int? _subscribedDefaultAddressIndex;

		/// <summary>
		/// Key order is the position order of the gender field's possible values. The diverse map
		/// inserts OTHER at position 2, which moves BOTH to 3.
		/// </summary>
		private Dictionary<int, string> GenderMapWithoutDiverse => new Dictionary<int, string>
		{
			{0, "MALE"},
			{1, "FEMALE"},
			{2, "BOTH"}
		};

		private Dictionary<int, string> GenderMapWithDiverse => new Dictionary<int, string>
		{
			{0, "MALE"},
			{1, "FEMALE"},
			{2, "OTHER"},
			{3, "BOTH"}
		};

		/// <summary>
		/// Either setting being on selects the four-entry map; otherwise the three-entry map is
		/// used.
		/// </summary>
		private Dictionary<int, string> GenderMap => _session.Settings.Address.GenderDiverseActive || _session.Settings.General.Address?.UseGenderDiverse == true ? GenderMapWithDiverse : GenderMapWithoutDiverse;

		/// <summary>
		/// Null when there is no address object or its standard address index is empty.
		/// </summary>
		private int? DefaultAddressIndex => Address?[FieldNames.Address.StandardAddressIndex].GetValue<int?>();

		public override IEnumerable<FieldName> FieldNamesToWrite => new List<FieldName>
		{
			FieldNames.Address.Gender,
			FieldNames.Address.AddressTerm,
			FieldNames.Address.AddressLetter,
		};

		public AddressNameAndGenderListener(
			IBackend backend,
			IDeviceInfoProvider deviceInfoProvider,
			IWindowManager windowManager,
			IFeatureSet featureSet,
			ISession session) : base(windowManager)
		{
			_backend = backend;
			_deviceInfoProvider = deviceInfoProvider;
			_featureSet = featureSet;
			_session = session;
		}

		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			// Without the feature, base.OnDataObjectSet is never called for this listener.
			if (!_featureSet.AddressNameBasedFieldCalculation.IsAvailable)
			{
				return;
			}
			base.OnDataObjectSet(coreDataObject);
		}

		protected override void SubscribeToFieldChanges()
		{
			ListenToFieldChanges(FieldNames.Address.Name, OnFieldChanged);
			ListenToFieldChanges(FieldNames.Address.ChristianName, OnFieldChanged);
			ListenToFieldChanges(FieldNames.Address.Gender, OnFieldChanged);
			ListenToFieldChanges(FieldNames.Address.StandardAddressIndex, OnFieldChanged);

			ListenToDefaultCountry();

			// The same setting is checked again when unsubscribing, so the prefix handler is
			// removed under the same condition it was added.
			if (_session.Settings.General.NamePrefixesEnabled)
			{
				ListenToFieldChanges(FieldNames.Address.NamePrefix, OnFieldChanged);
			}
		}

		protected override void UnSubscribeToFieldChanges()
		{
			DoNotListenToFieldChanges(FieldNames.Address.Name, OnFieldChanged);
			DoNotListenToFieldChanges(FieldNames.Address.ChristianName, OnFieldChanged);
			DoNotListenToFieldChanges(FieldNames.Address.Gender, OnFieldChanged);
			DoNotListenToFieldChanges(FieldNames.Address.StandardAddressIndex, OnFieldChanged);

			DoNotListenToDefaultCountry();

			if (_session.Settings.General.NamePrefixesEnabled)
			{
				DoNotListenToFieldChanges(FieldNames.Address.NamePrefix, OnFieldChanged);
			}
		}

		protected override void MapValues()
		{
			MapServerGenderValuesToDisplayValues(Address[FieldNames.Address.Gender]);
		}

		private void MapServerGenderValuesToDisplayValues(ICoreField coreField)
		{
			_genderValues = new Dictionary<string, string>();
			var possibleValues = coreField.GetValue<ISuggestedValue>()?.PossibleValues;
			var map = GenderMap;
			// On a mismatch _genderValues stays empty, so IsMapValid returns false and
			// SetNewValues ignores every guess. For example, with diverse gender off the map has 3
			// entries, and a field offering 4 values leaves the map empty.
			if (possibleValues == null || possibleValues.Count != map.Count)
			{
				return;
			}

			// Position i pairs map key i with possible value i. For example, FEMALE at key 1 maps
			// to the database value of the second possible value.
			for (var i = 0; i < possibleValues.Count; i++)
			{
				var key = map[i];
				var value = possibleValues.GetByIndex(i).GetDatabaseValue<string>();
				_genderValues.Add(key, value);
			}
		}

		internal override bool IsMapValid()
		{
			// Valid only when every position of the current map was filled.
			return (_genderValues != null && _genderValues.Count == GenderMap.Count);
		}

		private void ListenToDefaultCountry()
		{
			// Records the index so a later unsubscribe targets this same country field even after
			// the index value changes.
			_subscribedDefaultAddressIndex = DefaultAddressIndex;
			if (DefaultAddressIndex.HasValue)
			{
				ListenToFieldChanges(CountryField(DefaultAddressIndex.Value), OnFieldChanged);
			}
		}

		private void DoNotListenToDefaultCountry()
		{
			_subscribedDefaultAddressIndex = DefaultAddressIndex;
			if (DefaultAddressIndex.HasValue)
			{
				DoNotListenToFieldChanges(CountryField(DefaultAddressIndex.Value), OnFieldChanged);
			}
		}

		private static FieldName CountryField(int standardIndex)
		{
			// For example, standard address index 0 selects Country index 1.
			return FieldNames.Address.Country.Index(standardIndex + STANDARD_ADDRESS_INDEX_OFFSET);
		}

		private void OnFieldChanged(object sender, ValueChangedEventArgs eventargs)
		{
			// A gender change that leaves the field empty triggers no calculation.
			if (eventargs.FieldName.Equals(FieldNames.Address.Gender) && !FieldHasValue(sender))
			{
				return;
			}

			// The country subscription moves to the new standard address before calculating,
			// because the preferred language is read from that address's country.
			if (eventargs.FieldName.Equals(FieldNames.Address.StandardAddressIndex))
			{
				HandleStandardAddressChange();
			}

			eventargs.ExecuteDeferral(async () =>
			{
				// When the first name changed, an empty gender is sent instead of the current
				// selection, so the backend guesses from the names alone.
				await DoCalculationAsync(!eventargs.FieldName.Equals(FieldNames.Address.ChristianName));
			});
		}

		private void HandleStandardAddressChange()
		{
			// Detaching first matters because otherwise the old standard address's country field
			// would keep starting calculations.
			UnsubscribeFromCurrentlySubscribedDefaultCountry();
			ListenToDefaultCountry();
		}

		private void UnsubscribeFromCurrentlySubscribedDefaultCountry()
		{
			if (!_subscribedDefaultAddressIndex.HasValue)
			{
				return;
			}

			Address[CountryField(_subscribedDefaultAddressIndex.Value)].ValueChanged -= OnFieldChanged;
		}

		private async Task DoCalculationAsync(bool needSendGender)
		{
			if (_fieldsChanging)
			{
				return;
			}

			var christianName = Address[FieldNames.Address.ChristianName].GetValue<string>();
			var gender = CalcGenderForServer();
			// With neither a first name nor a mapped gender there is nothing to guess from, so the
			// fields keep their values.
			if (string.IsNullOrEmpty(christianName) && string.IsNullOrEmpty(gender))
			{
				return;
			}

			var name = Address[FieldNames.Address.Name].GetValue<string>();
			var preferredLanguage = GetPreferredLanguage();

			string namePrefix = null;
			if (_session.Settings.General.NamePrefixesEnabled)
			{
				namePrefix = Address[FieldNames.Address.NamePrefix].GetValue<string>();
			}

			// The fields are disabled before the flag is set, and finally resets both even when
			// the request throws, so the fields never stay locked.
			DisableFields();
			_fieldsChanging = true;
			try
			{

				var newValues = await _backend.GuessGenderAndSalutation(name, christianName, preferredLanguage, needSendGender ? gender : "", namePrefix);
				SetNewValues(newValues);
			}
			catch (BackendException)
			{
				//ignore
			}
			finally
			{
				_fieldsChanging = false;
				EnableFields();
			}
		}

		private string GetPreferredLanguage()
		{
			// Uses the standard address's country value as the language. It falls back to the
			// device language when there is no standard index or the country is blank.
			if (!DefaultAddressIndex.HasValue)
			{
				return _deviceInfoProvider.DeviceLanguage;
			}
			var country = CountryField(DefaultAddressIndex.Value);
			var addressCountry = Address[country].GetValue<string>();
			if (string.IsNullOrWhiteSpace(addressCountry))
				return _deviceInfoProvider.DeviceLanguage;

			return addressCountry;
		}

		private string CalcGenderForServer()
		{
			// Maps the current gender selection back to a backend code by its position among the
			// possible values.
			return GetSelectedGenderTypeByPostition(Address[FieldNames.Address.Gender]);
		}
		
		private string GetSelectedGenderTypeByPostition(ICoreField coreField)
		{
			// A missing suggestion list becomes an empty PossibleValues, so the loop is skipped
			// and "" is returned.
			var possibleValues = coreField.GetValue<ISuggestedValue>()?.PossibleValues ?? new PossibleValues();

			var pos = coreField.GetValue<string>();
			for (int i = 0; i < possibleValues.Count; i++)
			{
				var possibleValue = possibleValues.GetByIndex(i);
				var map = GenderMap;
				// The code at the matching position is returned. For example, when diverse is on
				// and the selection equals the third possible value, the result is OTHER. No
				// match, or a position beyond the map, yields "".
				if (possibleValue.DatabaseValueEquals(pos) && i < map.Count)
				{
					return map.Values.ElementAt(i);
				}
			}

			return "";
		}

		private void SetNewValues(GuessedGenderAndSalutation newValues)
		{
			var changedFields = new List<string>();

			var currentGender = Address[FieldNames.Address.Gender].GetValue<string>();
			var serverGender = newValues.Gender;
			// An unknown code, including any code when the map is empty, leaves all three fields
			// untouched and shows no notification.
			if (!_genderValues.ContainsKey(serverGender))
			{
				return;
			}
			var newGender = _genderValues[serverGender];
			// Only values that differ are written, and the captions of those fields are collected
			// for the notification.
			if (currentGender != newGender)
			{
				Address[FieldNames.Address.Gender].SetValue(_genderValues[serverGender]);
				changedFields.Add(Address[FieldNames.Address.Gender].Caption);
			}

			if (Address[FieldNames.Address.AddressTerm].GetValue<string>() != newValues.AddressTerm)
			{
				Address[FieldNames.Address.AddressTerm].SetValue(newValues.AddressTerm);
				changedFields.Add(Address[FieldNames.Address.AddressTerm].Caption);
			}

			if (Address[FieldNames.Address.AddressLetter].GetValue<string>() != newValues.AddressLetter)
			{
				Address[FieldNames.Address.AddressLetter].SetValue(newValues.AddressLetter);
				changedFields.Add(Address[FieldNames.Address.AddressLetter].Caption);
			}

			ShowNotification(changedFields);
		}

		protected override string AssembleNotificationMessage(List<string> changedFields)
		{
			// One changed field uses the single-field message with its caption. Otherwise the
			// captions are joined with ", " into the multiple-fields message.
			return changedFields.Count == 1
				? string.Format(Strings.NotificationSingleFieldChanged, changedFields[0])
				: string.Format(Strings.NotificationMultipleFieldsChanged, string.Join(", ", changedFields));
		}

		private void DisableFields()
		{
			SetFieldInputStates(FieldInputState.Disabled);
		}

		private void EnableFields()
		{
			SetFieldInputStates(FieldInputState.Editable);
		}

		private void SetFieldInputStates(FieldInputState fieldInputState)
		{
			SetFieldInputState(FieldNames.Address.Gender, fieldInputState);
			SetFieldInputState(FieldNames.Address.AddressTerm, fieldInputState);
			SetFieldInputState(FieldNames.Address.AddressLetter, fieldInputState);
		}

		private void SetFieldInputState(FieldName fieldName, FieldInputState fieldInputState)
		{
			Address[fieldName].InputState = fieldInputState;
		}
	}
}

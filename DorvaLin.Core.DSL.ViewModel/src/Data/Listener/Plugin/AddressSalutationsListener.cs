/*
 * Watches address data objects while they are edited and fills in gender, address term and address
 * letter from server guesses. On the first data object set, and on later ones while none exists
 * yet, it picks one inner listener from the available server endpoints and forwards every data
 * object to it. The newer listener makes separate gender and salutation calls, driven by a
 * configurable list of mandatory and optional fields. The legacy listener makes one combined call
 * and translates gender by its position in the field's possible values. Both write only values
 * that differ and then show a notification listing the captions of the changed fields.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using LorleRix.Backend;
using VelreRa.Logging;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Framework.Layout.Notification;
using System;
using System.Linq;
using VelreRa.Extensions;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("ADDRESS", EditingOnly = true)]
	public class AddressSalutationsListener : CoreDataObjectListenerBase
	{
		private static readonly ILogger Logger = LogManager.Get<AddressSalutationsListener>();

		private readonly IBackend _backend;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IWindowManager _windowManager;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly ISession _session;

		/// <summary>
		/// Created lazily and then reused for later data objects. If CreateListener returned null,
		/// the next OnDataObjectSet tries again, so endpoint availability is checked again until
		/// one listener exists; until then forwarding is a no-op.
		/// </summary>
		private CoreDataObjectListenerBase _listener;

		public AddressSalutationsListener(IBackend backend, IDeviceInfoProvider deviceInfoProvider, IWindowManager windowManager, IServerFeatureSet serverFeatureSet, ISession session)
		{
			_backend = backend;
			_deviceInfoProvider = deviceInfoProvider;
			_windowManager = windowManager;
			_serverFeatureSet = serverFeatureSet;
			_session = session;
		}

		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			// Base state is updated before delegating, so it holds for this listener regardless of
			// which inner listener runs.
			base.OnDataObjectSet(coreDataObject);

			if (_listener == null)
			{
				_listener = CreateListener();
			}
			_listener?.OnDataObjectSet(coreDataObject);
		}

		private CoreDataObjectListenerBase CreateListener()
		{
			// The newer listener needs both endpoints and takes precedence even when the combined
			// endpoint is also available; with only one of the two it falls through to the legacy
			// check.
			if (_serverFeatureSet.GuessGenderEndpoint.IsAvailable && _serverFeatureSet.GuessSalutationByFieldsEndpoint.IsAvailable)
			{
				var guessSalutationSetting = GetGuessSalutationSetting();
				return new AddressSalutationsListenerNew(_backend, _windowManager, guessSalutationSetting);
			}
			else if (_serverFeatureSet.GuessGenderAndSalutationEndpoint.IsAvailable)
			{
				return new AddressSalutationsListenerLegacy(_backend, _deviceInfoProvider, _windowManager, _session);
			}

			return null;
		}

		private GuessSalutation GetGuessSalutationSetting()
		{
			// A configured setting is used as is; a null General or Address section counts as not
			// configured.
			if (_session.Settings.General?.Address?.GuessSalutation != null)
			{
				return _session.Settings.General.Address.GuessSalutation;
			}
			else
			{
				// In the default, gender is mandatory, so no salutation is guessed until gender
				// has a value. Country indexes 1 to 3 are the same country fields that the legacy
				// CountryField yields for standard indexes 0, 1 and 2.
				return new GuessSalutation
				{
					PreferredValueFieldName = null,

					MandatoryFields = new[]
					{
						FieldNames.Address.Gender
					},

					OptionalFields = new[]
					{
						FieldNames.Address.StandardAddressIndex,
						FieldNames.Address.Country.Index(1),
						FieldNames.Address.Country.Index(2),
						FieldNames.Address.Country.Index(3),
						FieldNames.Address.ChristianName,
						FieldNames.Address.Name,
						FieldNames.Address.Title,
						FieldNames.Address.NamePrefix
					}
				};
			}
		}

		/// <summary>
		/// Subscribes to the setting's fields on the current data object and runs gender and
		/// salutation guesses as deferred work through the change event arguments.
		/// </summary>
		private class AddressSalutationsListenerNew : CoreDataObjectListenerBase
		{
			private readonly IBackend _backend;
			private readonly IWindowManager _windowManager;
			private readonly GuessSalutation _guessSalutationSetting;

			private ICoreDataObject _coreDataObject;
			/// <summary>
			/// Set while a gender guess is in flight; first-name changes during that time are
			/// ignored.
			/// </summary>
			private bool _determiningGender;
			private bool _determiningSalutation;
			/// <summary>
			/// When the first name is in the setting lists, it gets no salutation subscription of
			/// its own. Instead, salutation is recalculated at the end of the gender recalculation,
			/// so one change does not start two calculations.
			/// </summary>
			private bool _christianNameRelevantForSalutationCalculation;

			public AddressSalutationsListenerNew(IBackend backend, IWindowManager windowManager, GuessSalutation guessSalutationSetting)
			{
				_backend = backend;
				_windowManager = windowManager;
				_guessSalutationSetting = guessSalutationSetting;
			}

			public override void OnDataObjectSet(ICoreDataObject coreDataObject)
			{
				base.OnDataObjectSet(coreDataObject);

				// The old object's handlers must be removed first; otherwise its changes would
				// keep triggering calculations that now read the new object.
				if (_coreDataObject != null)
				{
					UnsubscribeFromPreviousFieldChanges();
				}

				_coreDataObject = coreDataObject;

				// The first name is always watched for gender guessing, whatever the setting lists
				// contain.
				SubscribeToFieldChanges(FieldNames.Address.ChristianName, OnChristianNameChanged);

				// Union drops duplicates, so a field listed as both mandatory and optional is
				// subscribed once and does not recalculate twice per change.
				foreach (var fieldName in _guessSalutationSetting.MandatoryFields.Union(_guessSalutationSetting.OptionalFields))
				{
					if (fieldName == FieldNames.Address.ChristianName)
					{
						_christianNameRelevantForSalutationCalculation = true;
					}
					else
					{
						SubscribeToFieldChanges(fieldName, OnFieldRelevantToGuessSalutationChanged);
					}
				}
			}

			private void SubscribeToFieldChanges(FieldName fieldName, ValueChangedEventHandler handler)
			{
				_coreDataObject[fieldName].ValueChanged += handler;
			}

			private void UnsubscribeFromPreviousFieldChanges()
			{
				_coreDataObject[FieldNames.Address.ChristianName].ValueChanged -= OnChristianNameChanged;
				// Mirrors the subscribe loop so that each handler added there is removed; it reads
				// the same setting, which is readonly for this instance.
				foreach (var fieldName in _guessSalutationSetting.MandatoryFields.Union(_guessSalutationSetting.OptionalFields))
				{
					if (fieldName != FieldNames.Address.ChristianName)
					{
						_coreDataObject[fieldName].ValueChanged -= OnFieldRelevantToGuessSalutationChanged;
					}
				}
			}

			private void OnChristianNameChanged(object sender, ValueChangedEventArgs eventArgs)
			{
				// Batched changes are skipped, as are changes made while a gender guess is
				// running.
				if (_determiningGender || eventArgs.Batched)
				{
					return;
				}

				eventArgs.ExecuteDeferral(RecalculateGenderAsync);
			}

			private async Task RecalculateGenderAsync()
			{
				// The outer finally runs the salutation recalculation even when gender is skipped
				// or fails. For example, clearing the first name returns early, yet the salutation
				// is still recalculated if the first name is relevant.
				try
				{
					var christianName = _coreDataObject[FieldNames.Address.ChristianName].GetValue<string>();
					if (string.IsNullOrEmpty(christianName))
					{
						return;
					}

					var genderCoreField = _coreDataObject[FieldNames.Address.Gender];
					// Gender is only guessed when the user has full rights on it; the salutation
					// still follows through the finally block.
					if (genderCoreField.Right < FieldRight.Full)
					{
						return;
					}

					// Set before the backend await, so first-name edits made during the call do
					// not queue another guess.
					_determiningGender = true;
					// Gender is held read-only for the scope of the using block, so the user
					// cannot edit it while the guess is pending.
					using (CoreFieldUtils.MakeFieldsReadonly(_coreDataObject, new[] { FieldNames.Address.Gender }))
					{
						try
						{
							var guessedGender = await _backend.GuessGender(christianName);
							// Writing and notifying happen only when a guess exists and its
							// database value differs from the current one.
							if (guessedGender != null && genderCoreField.GetValue<string>() != guessedGender.DatabaseValue)
							{
								genderCoreField.SetValue(guessedGender.DatabaseValue);
								ShowFieldsAdjustedNotification(genderCoreField.Caption);
							}
						}
						catch (Exception ex)
						{
							// Errors are logged and not rethrown, so the flag is reset and
							// salutation calculation still follows.
							Logger.Error("Failed to recalculate gender.", ex);
						}
						finally
						{
							_determiningGender = false;
						}
					}
				}
				finally
				{
					if (_christianNameRelevantForSalutationCalculation)
					{
						await RecalculateSalutationsAsync();
					}
				}
			}

			private void OnFieldRelevantToGuessSalutationChanged(object sender, ValueChangedEventArgs eventArgs)
			{
				if (_determiningSalutation || eventArgs.Batched)
				{
					return;
				}

				eventArgs.ExecuteDeferral(RecalculateSalutationsAsync);
			}

			private async Task RecalculateSalutationsAsync()
			{
				// A detached Address object carries only fields with a usable value to the
				// backend.
				var dataObject = new DataObject(ObjectTypeNames.Address);
				foreach (var fieldName in _guessSalutationSetting.MandatoryFields)
				{
					var fieldValue = GetFieldValueForSalutationCalculation(fieldName);
					// A value counts when it is non-null and, if it is a string, non-empty; a
					// non-string such as 0 counts. Any missing mandatory field ends the
					// recalculation with no backend call; with the default setting, an empty
					// gender stops it here.
					if (fieldValue != null && (!(fieldValue is string stringValue) || !string.IsNullOrEmpty(stringValue)))
					{
						dataObject.SetField(fieldName, fieldValue);
					}
					else
					{
						return;
					}
				}
				// Optional fields are included only when present; missing ones are simply left
				// out.
				foreach (var fieldName in _guessSalutationSetting.OptionalFields)
				{
					var fieldValue = GetFieldValueForSalutationCalculation(fieldName);
					if (fieldValue != null && (!(fieldValue is string stringValue) || !string.IsNullOrEmpty(stringValue)))
					{
						dataObject.SetField(fieldName, fieldValue);
					}
				}

				// An empty mandatory list combined with all optional fields empty sends nothing.
				if (!dataObject.Fields.Any())
				{
					return;
				}

				// Set only after the early returns, so every path that sets it reaches the finally
				// below that clears it.
				_determiningSalutation = true;

				// Gender, term and letter stay read-only while the salutation request is pending.
				using (CoreFieldUtils.MakeFieldsReadonly(_coreDataObject, CalculatedFieldNames))
				{
					try
					{
						var guessedSalutation = await _backend.GuessSalutation(dataObject);
						if (guessedSalutation == null)
						{
							// Returning inside try still runs the finally and clears the flag.
							return;
						}

						var addressTermField = _coreDataObject[FieldNames.Address.AddressTerm];
						var addressLetterField = _coreDataObject[FieldNames.Address.AddressLetter];
						// Current values are read before the batch, so each field is compared
						// against its state before any write.
						var oldAddressTerm = addressTermField.GetValue<string>();
						var oldAddressLetter = addressLetterField.GetValue<string>();

						var adjustedFieldCaptions = new List<string>();

						_coreDataObject.BatchChange(() =>
						{
							// Each field is written only when the guess differs and the user has
							// full rights; skipped fields are left out of the notification.
							if (guessedSalutation.AddressTerm != oldAddressTerm && addressTermField.Right == FieldRight.Full)
							{
								addressTermField.SetValue(guessedSalutation.AddressTerm);
								adjustedFieldCaptions.Add(addressTermField.Caption);
							}
							if (guessedSalutation.AddressLetter != oldAddressLetter && addressLetterField.Right == FieldRight.Full)
							{
								addressLetterField.SetValue(guessedSalutation.AddressLetter);
								adjustedFieldCaptions.Add(addressLetterField.Caption);
							}
						});

						// An empty list produces no notification.
						ShowFieldsAdjustedNotification(adjustedFieldCaptions.ToArray());
					}
					catch (Exception ex)
					{
						Logger.Error("Failed to recalculate salutation.", ex);
					}
					finally
					{
						_determiningSalutation = false;
					}
				}
			}

			private object GetFieldValueForSalutationCalculation(FieldName fieldName)
			{
				if (fieldName == FieldNames.Address.Gender)
				{
					// For gender, the DisplayId of the first suggested value is sent upper-cased,
					// so "f" becomes "F". Without a DisplayId, it falls back to the raw field
					// value.
					var gender = _coreDataObject[fieldName].GetValue<DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue>()?.Values?.FirstOrDefault()?.DisplayId;
					if (!string.IsNullOrEmpty(gender))
					{
						return gender.ToUpperInvariant();
					}
				}

				return _coreDataObject[fieldName].GetValue<object>();
			}

			private void ShowFieldsAdjustedNotification(params string[] changedFieldCaptions)
			{
				// Null or empty input shows nothing, which covers salutation runs that changed no
				// field.
				if (changedFieldCaptions == null || changedFieldCaptions.Length == 0)
				{
					return;
				}

				// One caption uses the single-field template; two or more use the multiple-field
				// template, with captions joined as "A, B".
				var notificationMessageTemplate = changedFieldCaptions.Length > 1
					? Base.Resource.Strings.Strings.NotificationMultipleFieldsChanged
					: Base.Resource.Strings.Strings.NotificationSingleFieldChanged;

				var changedFields = string.Join(", ", changedFieldCaptions);

				var viewModel = new NotificationViewModel(
					string.Format(notificationMessageTemplate, changedFields),
					"notification_icon_hint",
					null);
				_windowManager.ShowNotification(viewModel);
			}

			/// <summary>
			/// These fields are locked during a salutation request; the gender guess locks only
			/// Gender.
			/// </summary>
			private static readonly FieldName[] CalculatedFieldNames = new[]
			{
				FieldNames.Address.Gender,
				FieldNames.Address.AddressTerm,
				FieldNames.Address.AddressLetter,
			};
		}

		/// <summary>
		/// One combined backend call covers gender and salutation. Its override hooks supply
		/// subscriptions, gender mapping and notification text to AddressFieldListenerBase.
		/// </summary>
		private class AddressSalutationsListenerLegacy : AddressFieldListenerBase
		{
			/// <summary>
			/// StandardAddressIndex i maps to country field Index(i + 1); for example, standard
			/// index 0 reads Country index 1.
			/// </summary>
			private const int STANDARD_ADDRESS_INDEX_OFFSET = 1;

			private readonly IBackend _backend;
			private readonly IDeviceInfoProvider _deviceInfoProvider;
			private readonly ISession _session;

			/// <summary>
			/// Maps a server gender key such as "MALE" to this field's database value; it is
			/// rebuilt by MapValues.
			/// </summary>
			private Dictionary<string, string> _genderValues;
			private bool _fieldsChanging;
			/// <summary>
			/// Records the standard address index whose country field is subscribed, so that
			/// subscription can be removed after the index changes.
			/// </summary>
			private int? _subscribedDefaultAddressIndex;

			/// <summary>
			/// Keys are positions in the gender field's possible values; a new dictionary is built
			/// on each access.
			/// </summary>
			private Dictionary<int, string> GenderMapWithoutDiverse => new Dictionary<int, string>()
			{
				{ 0, "MALE" },
				{ 1, "FEMALE" },
				{ 2, "BOTH" }
			};

			private Dictionary<int, string> GenderMapWithDiverse => new Dictionary<int, string>()
			{
				{ 0, "MALE" },
				{ 1, "FEMALE" },
				{ 2, "OTHER" },
				{ 3, "BOTH" }
			};

			/// <summary>
			/// The four-entry diverse map applies if either setting enables it; a null
			/// General.Address counts as disabled.
			/// </summary>
			private Dictionary<int, string> GenderMap =>
				(_session.Settings.Address.GenderDiverseActive || (_session.Settings.General.Address?.UseGenderDiverse ?? false))
				? GenderMapWithDiverse
				: GenderMapWithoutDiverse;

			/// <summary>
			/// Null when no Address is set or the index field is empty.
			/// </summary>
			private int? DefaultAddressIndex => Address?[FieldNames.Address.StandardAddressIndex].GetValue<int?>();

			public override IEnumerable<FieldName> FieldNamesToWrite => new List<FieldName>
			{
				FieldNames.Address.Gender,
				FieldNames.Address.AddressTerm,
				FieldNames.Address.AddressLetter
			};

			public AddressSalutationsListenerLegacy(IBackend backend, IDeviceInfoProvider deviceInfoProvider, IWindowManager windowManager, ISession session) : base(windowManager)
			{
				_backend = backend;
				_deviceInfoProvider = deviceInfoProvider;
				_session = session;
			}

			protected override void SubscribeToFieldChanges()
			{
				ListenToFieldChanges(FieldNames.Address.Name, OnFieldChanged);
				ListenToFieldChanges(FieldNames.Address.ChristianName, OnFieldChanged);
				ListenToFieldChanges(FieldNames.Address.Gender, OnFieldChanged);
				ListenToFieldChanges(FieldNames.Address.StandardAddressIndex, OnFieldChanged);

				ListenToDefaultCountry();

				// The name prefix is watched only when name prefixes are enabled; unsubscribing
				// checks the same setting.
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
				var possibleValues = coreField.GetValue<DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue>()?.PossibleValues;
				var genderMap = GenderMap;
				// The mapping is built only when the possible-value count equals the map size. For
				// example, 4 possible values with diverse disabled leave the dictionary empty, and
				// IsMapValid returns false.
				if (possibleValues == null || possibleValues.Count != genderMap.Count)
				{
					return;
				}

				for (var i = 0; i < possibleValues.Count; i++)
				{
					// Position i pairs the map's key i with the database value of the i-th
					// possible value.
					var key = genderMap[i];
					var value = possibleValues.GetByIndex(i).GetDatabaseValue<string>();
					_genderValues.Add(key, value);
				}
			}

			internal override bool IsMapValid()
			{
				return _genderValues != null && _genderValues.Count == GenderMap.Count;
			}

			private void ListenToDefaultCountry()
			{
				// The index is recorded before subscribing, so a later standard-address change
				// knows which country field to release.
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
				return FieldNames.Address.Country.Index(standardIndex + STANDARD_ADDRESS_INDEX_OFFSET);
			}

			private void OnFieldChanged(object sender, ValueChangedEventArgs eventargs)
			{
				if (eventargs.FieldName.Equals(FieldNames.Address.Gender))
				{
					// A gender change to an empty value triggers no calculation, so clearing the
					// gender is left alone.
					if (!FieldHasValue(sender))
					{
						return;
					}
				}

				if (eventargs.FieldName.Equals(FieldNames.Address.StandardAddressIndex))
				{
					// The country subscription is rewired before the calculation, so the new
					// default address's country is watched from then on.
					HandleStandardAddressChange();
				}

				// A first-name change sends an empty gender, so the server guesses it afresh; any
				// other field change sends the current gender.
				eventargs.ExecuteDeferral(async () => await DoCalculationAsync(!eventargs.FieldName.Equals(FieldNames.Address.ChristianName)));
			}

			private void HandleStandardAddressChange()
			{
				UnsubscribeFromCurrentlySubscribedDefaultCountry();
				ListenToDefaultCountry();
			}

			private void UnsubscribeFromCurrentlySubscribedDefaultCountry()
			{
				if (!_subscribedDefaultAddressIndex.HasValue)
				{
					return;
				}

				// Uses the stored index rather than DefaultAddressIndex, which already holds the
				// new value.
				Address[CountryField(_subscribedDefaultAddressIndex.Value)].ValueChanged -= OnFieldChanged;
			}

			private async Task DoCalculationAsync(bool needSendGender)
			{
				// Changes that arrive while a request is running are dropped.
				if (_fieldsChanging)
				{
					return;
				}

				var christianName = Address[FieldNames.Address.ChristianName].GetValue<string>();
				var genderName = CalcGenderForServer();

				// The request is skipped only when both the first name and the gender are empty.
				if (string.IsNullOrEmpty(christianName) && string.IsNullOrEmpty(genderName))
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

				// Fields are disabled before the await and always re-enabled in finally.
				// BackendException is ignored, while other exceptions propagate after the fields
				// are re-enabled.
				DisableFields();
				_fieldsChanging = true;

				try
				{
					var newValues = await _backend.GuessGenderAndSalutation(name, christianName, preferredLanguage, needSendGender ? genderName : "", namePrefix);
					SetNewValues(newValues);
				}
				catch (BackendException)
				{
				}
				finally
				{
					_fieldsChanging = false;
					EnableFields();
				}
			}

			private string GetPreferredLanguage()
			{
				// The country of the default address serves as the preferred language; device
				// language is used when there is no index or the country is blank.
				if (!DefaultAddressIndex.HasValue)
				{
					return _deviceInfoProvider.DeviceLanguage;
				}

				var countryFieldName = CountryField(DefaultAddressIndex.Value);
				var country = Address[countryFieldName].GetValue<string>();

				if (string.IsNullOrWhiteSpace(country))
				{
					return _deviceInfoProvider.DeviceLanguage;
				}

				return country;
			}

			private string CalcGenderForServer()
			{
				return GetSelectedGenderTypeByPostition(Address[FieldNames.Address.Gender]);
			}

			private string GetSelectedGenderTypeByPostition(ICoreField coreField)
			{
				// A missing suggested value yields an empty list, so the loop is skipped and "" is
				// returned.
				var possibleValues = coreField.GetValue<DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue>()?.PossibleValues ?? new PossibleValues();

				var value = coreField.GetValue<string>();
				for (int i = 0; i < possibleValues.Count; i++)
				{
					var possibleValue = possibleValues.GetByIndex(i);
					var genderMap = GenderMap;
					// Finds the current database value's position and returns the key at that
					// position, so a match at position 1 gives "FEMALE". Positions beyond the map
					// size give "".
					if (possibleValue.DatabaseValueEquals(value) && i < genderMap.Count)
					{
						return genderMap.Values.ElementAt(i);
					}
				}

				return "";
			}

			private void SetNewValues(GuessedGenderAndSalutation newValues)
			{
				var changedValues = new List<string>();

				var oldGender = Address[FieldNames.Address.Gender].GetValue<string>();
				var newGender = newValues.Gender;

				// A server gender without a mapping, including when the map failed to build, stops
				// the update entirely; term and letter are not written either.
				if (!_genderValues.ContainsKey(newGender))
				{
					return;
				}

				var newGenderValue = _genderValues[newGender];

				if (oldGender != newGenderValue)
				{
					Address[FieldNames.Address.Gender].SetValue(_genderValues[newGender]);
					changedValues.Add(Address[FieldNames.Address.Gender].Caption);
				}

				if (Address[FieldNames.Address.AddressTerm].GetValue<string>() != newValues.AddressTerm)
				{
					Address[FieldNames.Address.AddressTerm].SetValue(newValues.AddressTerm);
					changedValues.Add(Address[FieldNames.Address.AddressTerm].Caption);
				}

				if (Address[FieldNames.Address.AddressLetter].GetValue<string>() != newValues.AddressLetter)
				{
					Address[FieldNames.Address.AddressLetter].SetValue(newValues.AddressLetter);
					changedValues.Add(Address[FieldNames.Address.AddressLetter].Caption);
				}

				ShowNotification(changedValues);
			}

			protected override string AssembleNotificationMessage(List<string> changedFields)
			{
				// Any count other than one, including zero, uses the multiple-fields template.
				return changedFields.Count != 1
					? string.Format(Base.Resource.Strings.Strings.NotificationMultipleFieldsChanged, string.Join(", ", changedFields))
					: string.Format(Base.Resource.Strings.Strings.NotificationSingleFieldChanged, changedFields[0]);
			}

			private void DisableFields()
			{
				SetFieldInputStates(FieldInputState.Disabled);
			}

			private void EnableFields()
			{
				SetFieldInputStates(FieldInputState.Editable);
			}

			/// <summary>
			/// The same three fields that the backend result may overwrite are disabled and
			/// re-enabled together.
			/// </summary>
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
}

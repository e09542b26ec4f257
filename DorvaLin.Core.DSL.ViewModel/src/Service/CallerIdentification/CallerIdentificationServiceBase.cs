/*
 * Keeps a platform caller-identification list in step with the address data by building a full
 * list of name/number pairs and handing the platform a file of changes. Addresses come from the
 * online backend's recently used list and, when offline mode is on, from local pages; they are
 * merged per number and compared with the last full list saved on disk. The differences go into a
 * partial file with Add and Remove items, which exists only around the derived class's ReloadAsync
 * call. Update and reset share one semaphore, so they never run at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification
{
	public abstract class CallerIdentificationServiceBase : ICallerIdentificationService
	{
		/// <summary>
		/// Used for logging; when an update or reset fails, the exception is logged here before it
		/// is rethrown or, in a reset, swallowed.
		/// </summary>
		protected static readonly ILogger Logger = LogManager.Get<CallerIdentificationServiceBase>();

		/// <summary>
		/// Phone field index used for a contact whose standard phone index field is empty.
		/// </summary>
		private const int DEFAULT_CONTACT_PHONE_INDEX = 4;
		private const int CONTACT_PHONE_MOBILE_INDEX = 2;
		/// <summary>
		/// Only this phone field is read for companies, and a number found at this index counts as
		/// a switchboard number.
		/// </summary>
		private const int COMPANY_PHONE_SWITCHBOARD_INDEX = 10;
		private const string CONTACTS_FILE = "callerIdContacts.json";
		private const string CONTACTS_FILE_PARTIAL = "callerIdContactsPartial.json";
		/// <summary>
		/// Page size for local address paging; a page holding exactly this many objects means
		/// another page is requested.
		/// </summary>
		private const int LOAD_ENTRIES_PER_PAGE = 50;

		private readonly IStorageItemRepository _storageItemRepository;
		private readonly ILocalBackend _localBackend;
		private readonly IOnlineBackend _onlineBackend;
		private readonly ISettings _settings;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ISession _session;
		private readonly IFeatureSet _featureSet;
		private readonly IApplicationStates _applicationStates;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		/// <summary>
		/// Initial count 1, so it acts as a mutex; UpdateIsRunning reads its CurrentCount to tell
		/// whether it is held.
		/// </summary>
		private readonly SemaphoreSlim _updateCallerInformationLock = new SemaphoreSlim(1);

		/// <summary>
		/// Null until the first check, so the first IsEnabledAsync call records the state without
		/// raising EnabledStateChanged.
		/// </summary>
		private bool? _lastEnabledState = null;

		protected CallerIdentificationServiceBase(IStorageItemRepository storageItemRepository,
			ILocalBackend localBackend, IOnlineBackend onlineBackend, ISettings settings,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ISession session, IFeatureSet featureSet,
			IApplicationStates applicationStates, IDateTimeInfoProvider dateTimeInfoProvider)
		{
			_storageItemRepository = storageItemRepository;
			_onlineBackend = onlineBackend;
			_localBackend = localBackend;
			_settings = settings;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_session = session;
			_featureSet = featureSet;
			_applicationStates = applicationStates;
			_dateTimeInfoProvider = dateTimeInfoProvider;
		}

		public DateTime? LastUpdateTime
		{
			get
			{
				// The state stores DateTime ticks, and 0 is the reserved value meaning no update
				// has completed yet, for example after ResetAsync.
				return _applicationStates.CallerIdentificationInfoUpdatedTimestamp.Value == 0
					? default(DateTime?)
					: new DateTime(_applicationStates.CallerIdentificationInfoUpdatedTimestamp.Value);
			}
		}

		private void SetLastUpdateTimeToNow()
		{
			_applicationStates.CallerIdentificationInfoUpdatedTimestamp.Value = _dateTimeInfoProvider.Now.Ticks;
		}

		private void ResetLastUpdateTime()
		{
			_applicationStates.CallerIdentificationInfoUpdatedTimestamp.Value = 0;
		}

		public bool IsAvailable
		{
			get { return CanReceivePhoneCalls && _featureSet.CallerIdentification.IsAvailable; }
		}

		public event EventHandler<bool> EnabledStateChanged;

		public async Task<bool> IsEnabledAsync()
		{
			var result = await IsEnabledOnPlatformAsync();

			// Raised only when a known earlier value differs, so repeated checks with an unchanged
			// result stay silent.
			if (_lastEnabledState != null && _lastEnabledState.Value != result)
				EnabledStateChanged?.Invoke(this, result);

			_lastEnabledState = result;

			return result;
		}

		public bool UpdateIsRunning
		{
			// CurrentCount drops to 0 while UpdateCallerInformationAsync or ResetAsync holds the
			// semaphore.
			get { return _updateCallerInformationLock.CurrentCount <= 0; }
		}

		public event EventHandler<bool> UpdateIsRunningStateChanged;

		protected abstract bool CanReceivePhoneCalls { get; }

		protected abstract Task<bool> IsEnabledOnPlatformAsync();

		protected abstract Task ReloadAsync();

		public async Task UpdateCallerInformationAsync()
		{
			// The enabled check runs before the lock is taken, so a disabled service returns
			// without raising UpdateIsRunningStateChanged.
			var isEnabled = await IsEnabledAsync();
			if (!isEnabled)
				return;

			await _updateCallerInformationLock.WaitAsync();

			try
			{
				UpdateIsRunningStateChanged?.Invoke(this, true);
				// A partial file that still has records was left by an earlier run that never
				// reached its delete, so it is reloaded and removed before a new diff is written
				// to the same path.
				var callerIdContactsPartial = _storageItemRepository.CallerIdentificationFolder.GetFile(
					CONTACTS_FILE_PARTIAL);

				var partialUpdate = await LoadRecordsFromFileAsync(callerIdContactsPartial);
				if (partialUpdate.Any())
				{
					await ReloadAsync();
					await callerIdContactsPartial.DeleteAsync();
				}

				var currentCallerIdRecords = await LoadCurrentFullCallerIdRecordsFromCrmAsync();
				var callerIdContactsFile = _storageItemRepository.CallerIdentificationFolder.GetFile(CONTACTS_FILE);
				var previousCallerIdRecords = await LoadRecordsFromFileAsync(callerIdContactsFile);

				// The current list comes from the address data and the previous list from the file
				// written by the last successful update; only their differences go to the
				// platform.
				var updatedCallerIdRecords = CollectUpdatedRecords(currentCallerIdRecords, previousCallerIdRecords);
				if (!updatedCallerIdRecords.Any())
				{
					// No differences means no files are written and no reload happens, but the
					// update still counts as done; the finally block still releases the lock.
					SetLastUpdateTimeToNow();
					return;
				}

				var currentTimestamp = GetCurrentTimestamp();
				// The full file keeps every current record marked Add and becomes the previous
				// list for the next run.
				var updateBatch = new CallerIdUpdateBatch(currentTimestamp, false, currentCallerIdRecords);
				await WriteUpdateBatchToFileAsync(updateBatch, callerIdContactsFile);

				// An empty previous list (first run, after ResetAsync, or an unreadable file) sets
				// resetState, so the platform gets the whole current list as a fresh start and not
				// as changes.
				var extensionShouldResetState = !previousCallerIdRecords.Any();
				var inverseUpdateBatch = new CallerIdUpdateBatch(currentTimestamp, extensionShouldResetState,
					updatedCallerIdRecords);
				await WriteUpdateBatchToFileAsync(inverseUpdateBatch, callerIdContactsPartial);

				await ReloadAsync();
				// The partial file is deleted only after ReloadAsync returns; if either step
				// throws, it stays on disk and the next run replays it first.
				await callerIdContactsPartial.DeleteAsync();
				SetLastUpdateTimeToNow();
			}
			catch (Exception e)
			{
				Logger.Warn("Updating caller id data failed.", e);
				// Any failure, including one rethrown by WriteUpdateBatchToFileAsync, is wrapped
				// so callers see a single exception type.
				throw new CallerIdentificationUpdateException("Updating caller id data failed", e);
			}
			finally
			{
				_updateCallerInformationLock.Release();
				UpdateIsRunningStateChanged?.Invoke(this, false);
			}
		}

		private async Task<IReadOnlyList<CallerIdUpdateRecord>> LoadCurrentFullCallerIdRecordsFromCrmAsync()
		{
			var callerIdRecords = await LoadAddressesAsync();
			// Sorted by number so both the full file and the diff list numbers in ascending order.
			return callerIdRecords
				.Select(address => new CallerIdUpdateRecord(address.Name, address.Number, CallerIdUpdateOperation.Add))
				.OrderBy(callerIdRecord => callerIdRecord.Number).ToArray();
		}

		private async Task<IReadOnlyList<CallerIdUpdateRecord>> LoadRecordsFromFileAsync(ICrossPlatformFile file)
		{
			// A missing file yields an empty list, which the update treats as no previous data.
			if (!await file.ExistsAsync())
				return Array.Empty<CallerIdUpdateRecord>();

			var stream = await file.ReadStreamAsync();
			using (var reader = new StreamReader(stream))
			using (var jsonReader = new JsonTextReader(reader))
			{
				JToken jToken;
				try
				{
					// Malformed JSON is logged and treated as an empty list, not as an error.
					jToken = await JToken.LoadAsync(jsonReader);
				}
				catch (JsonException e)
				{
					Logger.Warn("Reading caller id information from file failed.", e);
					return Array.Empty<CallerIdUpdateRecord>();
				}
				// Accepts a bare array or an object with an "items" array, the shape
				// SerializeUpdateBatchToJson writes; an object without "items" yields no records.
				if (jToken is JArray)
				{
					return ReadCallerIdRecords((JArray)jToken).ToList();
				}

				var callerIdEntries = jToken["items"]?.Value<JArray>() ?? new JArray();
				return ReadCallerIdRecords(callerIdEntries).ToList();
			}
		}

		private IEnumerable<CallerIdUpdateRecord> ReadCallerIdRecords(JArray callerIdEntries)
		{
			foreach (var callerIdEntry in callerIdEntries)
			{
				// Missing fields fall back to an empty label and number 0; a missing or unknown
				// updateOperation becomes Add, because Enum.TryParse fails on null.
				var name = callerIdEntry["label"]?.Value<string>() ?? string.Empty;
				var number = callerIdEntry["phonenumber"]?.Value<long>() ?? 0L;
				var updateOperation = callerIdEntry["updateOperation"]?.Value<string>();
				if (!Enum.TryParse(updateOperation, out CallerIdUpdateOperation operation))
					operation = CallerIdUpdateOperation.Add;

				var contactInformation = new CallerIdUpdateRecord(name, number, operation);

				yield return contactInformation;
			}
		}

		private IReadOnlyList<CallerIdUpdateRecord> CollectUpdatedRecords(IReadOnlyCollection<CallerIdUpdateRecord> currentCallerIdRecords, IReadOnlyCollection<CallerIdUpdateRecord> previousCallerIdRecords)
		{
			// Equality is Name plus Number, so a record whose label changed counts both as removed
			// and as new.
			var newRecords = currentCallerIdRecords.Except(previousCallerIdRecords, SerializableCallerIdRecordComparer.Instance);
			var removedRecords = previousCallerIdRecords.Except(currentCallerIdRecords, SerializableCallerIdRecordComparer.Instance).ToArray();
			foreach (var removedRecord in removedRecords)
			{
				// The flag is set on the objects loaded from the previous file; the previous list
				// is only checked for emptiness after this.
				removedRecord.UpdateOperation = CallerIdUpdateOperation.Remove;
			}

			// Sorted by number, and for the same number Remove comes before Add, because ordering
			// a bool in descending order puts true first. Example: previous {"A", 12345} and
			// current {"B", 12345} give [Remove A, Add B].
			return removedRecords.Concat(newRecords).OrderBy(callerIdRecord => callerIdRecord.Number).ThenByDescending(callerIdRecord => callerIdRecord.UpdateOperation == CallerIdUpdateOperation.Remove).ToArray();
		}

		private async Task WriteUpdateBatchToFileAsync(CallerIdUpdateBatch updateBatch, ICrossPlatformFile file)
		{
			try
			{
				// The writers dispose the stream when the using blocks end; errors are logged and
				// rethrown to the caller.
				var stream = await file.GetWritableStreamAsync();
				using (var streamWriter = new StreamWriter(stream))
				using (var jsonWriter = new JsonTextWriter(streamWriter))
				{
					SerializeUpdateBatchToJson(updateBatch, jsonWriter);
					await jsonWriter.FlushAsync();
				}
			}
			catch (Exception e)
			{
				Logger.Warn("Writing caller id update information to file failed.", e);
				throw;
			}
		}

		/// <summary>
		/// Writes {"timestamp": unix seconds, "resetState": true only when set, "items": [...]};
		/// LoadRecordsFromFileAsync reads this format back.
		/// </summary>
		private void SerializeUpdateBatchToJson(CallerIdUpdateBatch updateBatch, JsonTextWriter jsonWriter)
		{
			jsonWriter.WriteStartObject();
			jsonWriter.WritePropertyName("timestamp");
			jsonWriter.WriteValue(updateBatch.Timestamp);
			if (updateBatch.ExtensionShouldResetState)
			{
				jsonWriter.WritePropertyName("resetState");
				jsonWriter.WriteValue(true);
			}
			jsonWriter.WritePropertyName("items");
			jsonWriter.WriteStartArray();
			foreach (var callerIdUpdateRecord in updateBatch.Items)
			{
				SerializeCallerIdRecordToJson(jsonWriter, callerIdUpdateRecord);
			}
			jsonWriter.WriteEndArray();
			jsonWriter.WriteEndObject();
		}

		private void SerializeCallerIdRecordToJson(JsonTextWriter jsonWriter, CallerIdUpdateRecord callerIdUpdateRecord)
		{
			jsonWriter.WriteStartObject();
			jsonWriter.WritePropertyName("label");
			jsonWriter.WriteValue(callerIdUpdateRecord.Name);
			jsonWriter.WritePropertyName("phonenumber");
			jsonWriter.WriteValue(callerIdUpdateRecord.Number);
			jsonWriter.WritePropertyName("updateOperation");
			// The enum name ("Add" or "Remove") is written so that Enum.TryParse can read it back.
			jsonWriter.WriteValue(Enum.GetName(typeof(CallerIdUpdateOperation), callerIdUpdateRecord.UpdateOperation));
			jsonWriter.WriteEndObject();
		}

		private async Task<IEnumerable<CallerIdRecord>> LoadAddressesAsync()
		{
			var objectTypeDefinition = GetAddressObjectTypeDefinition();
			// Keyed by phone number, so each number ends up with a single caption after
			// AddOrUpdateCallRecord settles conflicts.
			var callerIdRecords = new Dictionary<long, CallerIdRecord>();

			// Recently used online addresses are added first and offline addresses after them, so
			// merge order matters only where AddOrUpdateCallRecord leaves an existing entry in
			// place.
			await LoadRecentlyUsedAddressesAsync(objectTypeDefinition, callerIdRecords);
			await LoadOfflineAddressesAsync(objectTypeDefinition, callerIdRecords);

			return callerIdRecords.Values;
		}

		private IObjectTypeDefinition GetAddressObjectTypeDefinition()
		{
			// Returns null when no Address definition is registered; the null is passed on to
			// AddressUtil and BuildCompanyCaption.
			if(!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var objectTypeDefinition))
				return null;

			return objectTypeDefinition;
		}

		private async Task LoadRecentlyUsedAddressesAsync(IObjectTypeDefinition objectTypeDefinition, IDictionary<long, CallerIdRecord> callerIdRecords)
		{
			var recentlyUsedDataObjects = await _onlineBackend.GetRecentlyUsedDataObjectList(ObjectTypeNames.Address);

			foreach (var addressDataObject in recentlyUsedDataObjects.Objects)
			{
				AddEntryToCallerIdRecords(objectTypeDefinition, addressDataObject, callerIdRecords);
			}
		}

		private async Task LoadOfflineAddressesAsync(IObjectTypeDefinition objectTypeDefinition, IDictionary<long, CallerIdRecord> callerIdRecords)
		{
			if (!_settings.OfflineEnabled.Value)
				return;

			// Pages start at 1. Example with 120 local addresses: pages 1 and 2 return 50 each,
			// page 3 returns 20, and the loop stops; with exactly 100, a third, empty page ends
			// it.
			var nextPage = 1;
			DataObjectList localDataObjects;
			do
			{
				localDataObjects =
					await _localBackend.GetLocalDataObjects(ObjectTypeNames.Address, nextPage++, LOAD_ENTRIES_PER_PAGE);

				// A null page is read as empty, and the loop condition also treats null as the
				// end.
				var callerIdEntries = localDataObjects?.Objects ?? Array.Empty<IDataObject>();
				foreach (var addressDataObject in callerIdEntries)
				{
					AddEntryToCallerIdRecords(objectTypeDefinition, addressDataObject, callerIdRecords);
				}
			} while (localDataObjects?.Objects?.Count == LOAD_ENTRIES_PER_PAGE);
		}

		private void AddEntryToCallerIdRecords(IObjectTypeDefinition objectTypeDefinition, IDataObject addressDataObject, IDictionary<long, CallerIdRecord> callerIdRecords)
		{
			var isCompany = AddressUtil.GetAddressType(addressDataObject, objectTypeDefinition) ==
			                AddressUtil.AddressType.Company;
			var addressUpdateTimestamp =
				addressDataObject.GetField<DateTime?>(FieldNames.UpdateTimestamp);
			// Distinct drops repeated indices; a contact with both standard indices unset gives
			// {4, 2}.
			var phoneIndices = CollectPhoneIndices(addressDataObject, isCompany).Distinct();
			foreach (var phoneIndex in phoneIndices)
			{
				long phoneNumber;
				bool isSwitchboardNumber;
				string caption;

				// A number is skipped when it doesn't parse or no caption can be built, but the
				// other indices of the same address are still tried.
				if (!TryGetPhoneNumberAtIndex(phoneIndex, addressDataObject, out phoneNumber, out isSwitchboardNumber) ||
				    !TryGetCaptionFromDataObject(addressDataObject, objectTypeDefinition, isCompany, isSwitchboardNumber, out caption))
					continue;

				AddOrUpdateCallRecord(callerIdRecords, new CallerIdRecord(caption, phoneNumber, isCompany, addressUpdateTimestamp));
			}
		}

		private IEnumerable<int> CollectPhoneIndices(IDataObject addressDataObject, bool isCompany)
		{
			// companies only evaluate the switchboard number
			if (isCompany)
			{
				yield return COMPANY_PHONE_SWITCHBOARD_INDEX;
				yield break;
			}

			// Contacts yield both standard phone indices, each falling back to the default index,
			// and then always the mobile index.
			var standardPhoneIndex1 = addressDataObject.GetField<int?>(FieldNames.Address.StandardPhoneIndex.Index(1));
			yield return standardPhoneIndex1 ?? DEFAULT_CONTACT_PHONE_INDEX;

			var standardPhoneIndex2 = addressDataObject.GetField<int?>(FieldNames.Address.StandardPhoneIndex.Index(2));
			yield return standardPhoneIndex2 ?? DEFAULT_CONTACT_PHONE_INDEX;

			yield return CONTACT_PHONE_MOBILE_INDEX;
		}

		/// <summary>
		/// preferCompanyCaption is the switchboard flag: a contact's switchboard number is labelled
		/// with the company name first, any other number with the contact's name first, each
		/// falling back to the other. An empty result means false.
		/// </summary>
		private bool TryGetCaptionFromDataObject(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition, bool isCompany, bool preferCompanyCaption, out string caption)
		{
			if (isCompany)
			{
				caption = BuildCompanyCaption(dataObject, objectTypeDefinition);
			}
			else if (preferCompanyCaption)
			{
				var companyCaption = BuildCompanyCaption(dataObject, objectTypeDefinition);
				caption = !string.IsNullOrEmpty(companyCaption) ? companyCaption : BuildContactCaption(dataObject);
			}
			else
			{
				var contactCaption = BuildContactCaption(dataObject);
				caption = !string.IsNullOrEmpty(contactCaption) ? contactCaption : BuildCompanyCaption(dataObject, objectTypeDefinition);
			}

			return !string.IsNullOrEmpty(caption);
		}

		private bool TryGetPhoneNumberAtIndex(int phoneIndex, IDataObject dataObject, out long phoneNumber, out bool isSwitchboardNumber)
		{
			// Spaces are removed and "+" becomes "00". Example: "+12 345" becomes "0012345", which
			// passes the leading-zero check and parses to 12345, because the long value drops the
			// leading zeros.
			var phoneNumberString = dataObject.GetField<string>(FieldNames.Address.PhoneId.Index(phoneIndex))?.Replace(" ", string.Empty).Replace("+", "00");

			// Numbers that don't start with 0, or that contain any other non-digit characters such
			// as "-" or "(", are rejected.
			if (!string.IsNullOrEmpty(phoneNumberString) && phoneNumberString.Substring(0, 1).Equals("0") && long.TryParse(phoneNumberString, out var parsedPhoneNumber))
			{
				phoneNumber = parsedPhoneNumber;
				// A contact whose standard phone index is the switchboard index also gets this
				// flag.
				isSwitchboardNumber = phoneIndex == COMPANY_PHONE_SWITCHBOARD_INDEX;
				return true;
			}
			phoneNumber = 0;
			isSwitchboardNumber = false;
			return false;
		}

		private void AddOrUpdateCallRecord(IDictionary<long, CallerIdRecord> callerIdRecords, CallerIdRecord recordToAdd)
		{
			if (!callerIdRecords.TryGetValue(recordToAdd.Number, out var existingRecord))
			{
				callerIdRecords[recordToAdd.Number] = recordToAdd;
				return;
			}

			// A record already held for a company is never replaced. A contact record is replaced
			// by a named company record, or by a newer contact or company record; a null timestamp
			// on either side makes the lifted comparison false.
			var preferAddRecord = !existingRecord.IsCompany && recordToAdd.IsCompany && !string.IsNullOrEmpty(recordToAdd.Name);
			var isNewerRecord = !existingRecord.IsCompany && existingRecord.UpdateTimestamp < recordToAdd.UpdateTimestamp;

			if (preferAddRecord || isNewerRecord)
			{
				callerIdRecords[existingRecord.Number] = recordToAdd;
			}
		}

		private string BuildContactCaption(IDataObject dataObject)
		{
			var namePrefixesEnabled = _session.Settings.General.NamePrefixesEnabled;
			// Joins first name, the optional name prefix and surname with spaces; the session
			// setting decides whether the prefix is included.
			return StringUtil.Join(" ", GetFieldNamesForContactCaption(namePrefixesEnabled).Select(fieldName => GetFieldValue(dataObject, fieldName)));
		}

		private IEnumerable<string> GetFieldNamesForContactCaption(bool namePrefixEnabled)
		{
			yield return FieldNames.Address.ChristianName;
			if (namePrefixEnabled)
				yield return FieldNames.Address.NamePrefix;
			yield return FieldNames.Address.Name;
		}

		private string BuildCompanyCaption(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition)
		{
			return AddressUtil.GetCompanyName(dataObject, objectTypeDefinition);
		}

		private string GetFieldValue(IDataObject dataObject, FieldName fieldName)
		{
			// Missing or non-string field values become empty strings.
			return dataObject.TryGetField(fieldName, out var field) && field is string ? (string)field : string.Empty;
		}

		private long GetCurrentTimestamp()
		{
			// The files carry Unix seconds in UTC, while LastUpdateTime stores DateTime ticks of
			// Now.
			var dateTimeOffset = new DateTimeOffset(_dateTimeInfoProvider.Now.ToUniversalTime());
			return dateTimeOffset.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Holds the same lock as the update. It clears the timestamp and the full file, so the
		/// next update sees no previous records and sends resetState.
		/// </summary>
		public async Task ResetAsync()
		{
			await _updateCallerInformationLock.WaitAsync();

			try
			{
				ResetLastUpdateTime();

				await _storageItemRepository.CallerIdentificationFolder.GetFile(CONTACTS_FILE)
					.DeleteAsync();

				var callerIdContactsPartial = _storageItemRepository.CallerIdentificationFolder.GetFile(
					CONTACTS_FILE_PARTIAL);
				// When enabled, an empty batch with resetState goes to the platform through
				// ReloadAsync; the partial file is deleted whether or not this branch runs.
				if (await IsEnabledAsync())
				{
					var timestamp = GetCurrentTimestamp();
					await WriteUpdateBatchToFileAsync(
						new CallerIdUpdateBatch(timestamp, true, Array.Empty<CallerIdUpdateRecord>()),
						callerIdContactsPartial);
					await ReloadAsync();
				}

				await callerIdContactsPartial.DeleteAsync();
			}
			catch (Exception e)
			{
				// Reset failures are logged and not rethrown, so callers cannot tell from the call
				// whether the reset succeeded.
				Logger.Warn("Resetting caller id information failed.", e);
			}
			finally
			{
				_updateCallerInformationLock.Release();
			}
		}

		/// <summary>
		/// Compares Name and Number only and ignores UpdateOperation, so an Add and a Remove of the
		/// same pair count as equal; the hash uses the same two fields, as Except requires.
		/// </summary>
		private class SerializableCallerIdRecordComparer : IEqualityComparer<CallerIdUpdateRecord>
		{
			public static readonly SerializableCallerIdRecordComparer Instance =
				new SerializableCallerIdRecordComparer();

			private SerializableCallerIdRecordComparer()
			{
			}

			public bool Equals(CallerIdUpdateRecord x, CallerIdUpdateRecord y)
			{
				return x?.Name == y?.Name && x?.Number == y?.Number;
			}

			public int GetHashCode(CallerIdUpdateRecord obj)
			{
				return obj.Name.GetHashCode() * 397 ^ obj.Number.GetHashCode();
			}
		}

		/// <summary>
		/// Intermediate per-number entry used while merging addresses; IsCompany and
		/// UpdateTimestamp exist only for AddOrUpdateCallRecord's conflict rule.
		/// </summary>
		private class CallerIdRecord
		{
			public CallerIdRecord(string name, long number, bool isCompany, DateTime? updateTimestamp)
			{
				Name = name;
				Number = number;
				IsCompany = isCompany;
				UpdateTimestamp = updateTimestamp;
			}

			public string Name { get; }
			public long Number { get; }
			public bool IsCompany { get; }
			public DateTime? UpdateTimestamp { get; }
		}

		/// <summary>
		/// One serialized file: the full file uses resetState false with all current records, the
		/// partial file carries the diff or an empty reset.
		/// </summary>
		private class CallerIdUpdateBatch
		{
			public CallerIdUpdateBatch(long timestamp, bool extensionShouldResetState, IReadOnlyList<CallerIdUpdateRecord> items)
			{
				Timestamp = timestamp;
				ExtensionShouldResetState = extensionShouldResetState;
				Items = items;
			}

			public long Timestamp { get; }

			public bool ExtensionShouldResetState { get; }

			public IReadOnlyList<CallerIdUpdateRecord> Items { get; }
		}

		private class CallerIdUpdateRecord
		{
			public CallerIdUpdateRecord(string name, long number, CallerIdUpdateOperation updateOperation)
			{
				Name = name;
				Number = number;
				UpdateOperation = updateOperation;
			}

			public string Name { get; }

			public long Number { get; }

			/// <summary>
			/// Settable so that CollectUpdatedRecords can turn records from the previous file into
			/// Remove items.
			/// </summary>
			public CallerIdUpdateOperation UpdateOperation { get; set; }
		}

		private enum CallerIdUpdateOperation
		{
			Add,
			Remove
		}
	}
}

/*
 * Imports contacts from the device address book into the backend as address records.
 * OpenAddressImportFormAsync builds a new, initialized address as the form's main context, and
 * that address carries the chosen share settings. StartAddressImportAsync reads every choice from
 * the form's widgets before it dismisses the form. It then has the platform handler read the
 * contacts and their images into a per-import temporary folder, and sends them to the backend in
 * batches of up to 500, each batch as a CSV file plus an XML mappings file. The batch results are
 * merged to pick the notification, and a JSON summary is saved to application state for
 * GetLastAddressImportInfoMessage to rebuild later. ImportIsRunning brackets the whole run and
 * raises ImportStatusChanged on each real change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
	public class AddressBookImportService : IAddressBookImportService
	{
		/// <summary>
		/// Subfolder of the per-import folder that is handed to the platform handler for contact
		/// images. UploadContactImageAsync looks there for a file named by each contact's GGUID.
		/// </summary>
		private const string CONTACT_IMAGE_FOLDER = "contactimages";

		/// <summary>
		/// A contact goes through the duplicate-checked import only when every one of these fields
		/// is non-blank. A contact missing any of them is imported without the check.
		/// </summary>
		public static readonly IEnumerable<FieldName> DuplicateCheckFieldNames = new List<FieldName> { FieldNames.Address.ChristianName, FieldNames.Address.Name, FieldNames.Address.CompanyName };

		private static readonly ILogger Logger = LogManager.Get<AddressBookImportService>();

		private readonly IPlatformAddressBookHandler _platformAddressBookHandler;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
		private readonly IContextItemFactory _contextItemFactory;
		private readonly INavigationService _navigationService;
		private readonly ISession _session;
		private readonly ICsvConverter _csvConverter;
		private readonly IBackend _backend;
		private readonly IStorageItemRepository _storageItemRepository;
		private readonly IImportMappingsFileGenerator _mappingsFileGenerator;
		private readonly ISettings _settings;
		private readonly IWindowManager _windowManager;
		private readonly IApplicationStates _applicationStates;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly IDeviceInfoProvider _deviceInfoProvider;

		private bool _importIsRunning = false;

		public event EventHandler<bool> ImportStatusChanged;

		/// <summary>
		/// Assigning the current value returns early, so ImportStatusChanged fires only on a real
		/// change. StartAddressImportAsync sets it to true at the start and back to false in its
		/// finally block.
		/// </summary>
		public bool ImportIsRunning
		{
			get => _importIsRunning;
			set
			{
				if (_importIsRunning.Equals(value))
				{
					return;
				}

				_importIsRunning = value;
				ImportStatusChanged?.Invoke(this, _importIsRunning);
			}
		}

		/// <summary>
		/// Backed by a setting, so the value persists outside this instance. The setter silently
		/// ignores an invalid GUID and keeps the previous value, so the getter then returns the old
		/// GUID.
		/// </summary>
		private GUID ImportGuid
		{
			get => _settings.AddressImportGuid.Value;
			set
			{
				if (GUID.IsValid(value))
				{
					_settings.AddressImportGuid.Value = value;
				}
			}
		}

		public AddressBookImportService(
            IPlatformAddressBookHandler platformAddressBookHandler, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IContextItemFactory contextItemFactory,
            INavigationService navigationService, 
            ISession session,
            ICsvConverter csvConverter,
		    IBackend backend,
		    IStorageItemRepository storageItemRepository,
            IImportMappingsFileGenerator mappingsFileGenerator,
            ISettings settings,
            IWindowManager windowManager,
            IApplicationStates applicationStates,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDeviceInfoProvider deviceInfoProvider)
		{
			_platformAddressBookHandler = platformAddressBookHandler;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_coreDataObjectFactory = coreDataObjectFactory;
			_dataObjectInitializerFactory = dataObjectInitializerFactory;
			_contextItemFactory = contextItemFactory;
			_navigationService = navigationService;
			_session = session;
			_csvConverter = csvConverter;
			_backend = backend;
			_storageItemRepository = storageItemRepository;
			_mappingsFileGenerator = mappingsFileGenerator;
			_settings = settings;
			_windowManager = windowManager;
			_applicationStates = applicationStates;
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_deviceInfoProvider = deviceInfoProvider;
		}

		/// <summary>
		/// Returns without navigating when the Address object type is unknown. Otherwise the
		/// address is created for editing and filled by the contact initializers before it becomes
		/// the form's exported main context.
		/// </summary>
		public async Task OpenAddressImportFormAsync()
		{
			if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType addressObjectType))
			{
				return;
			}

			ICoreDataObject newAddress = _coreDataObjectFactory.CreateNewForEditing(addressObjectType);
			IDataObjectInitializerCollection initializers = _dataObjectInitializerFactory.CreateContactInitializers(addressObjectType, null);
			IDataObjectInitializationParameters dataObjectInitializationParameters = new DataObjectInitializationParametersBuilder(null)
				.Build();

			await initializers.InitializeDataObjectAsync(newAddress, dataObjectInitializationParameters);

			// For user-sensitive address types, the direct permissions are replaced by one
			// full-access entry for the session owner, so the form opens with owner-only sharing.
			bool addressesAreUserSensitive = newAddress.ObjectTypeDefinition.IsUserSensitive;
			if (addressesAreUserSensitive)
			{
				newAddress.Permissions.Direct.AsPermissionCollection.Replace(new[]
				{
					new Permission
					{
						RightOwnerGguid = _session.Owner.Guid,
						AccessRight = (Permission.Right)PermissionRight.FullAccess
					}
				});
			}

			IDataObjectContextItem contextItem = _contextItemFactory.CreateDataObjectContextItem(newAddress);

			// The permissions widget is limited to the full-access right, and its invite section
			// is hidden.
			PermissionsFormParameter permissionsFormParameter = new PermissionsFormParameter
			{
				VisibleAccessRights = new HashSet<AccessRight>
				{
					AccessRight.FullAccess
				},
				InviteSectionVisible = false
			};

			// Shared by the three form handlers. The loading handler subscribes this delegate, the
			// dismissed handler unsubscribes that same instance, and clearing it afterwards keeps
			// a second dismissal from removing it again.
			DataObjectParameterChangedEventHandler permissionChangeDelegate = null;

			_navigationService.Navigate(null, new IntentProperty("dorvalin.import.ShowImportAddressForm"), new NavigationOptions(NavigationFlags.None)
				.WithExportedContext(context => context.ExportMain(contextItem))
				.WithFormParameters(formParameters => formParameters.WithParameter(permissionsFormParameter)
					.WithEventHandler<FormLoadingEvent>(loadingEvent =>
					{
						// The subscription goes on the wrapped data object, so every change of its
						// foreign edit permission re-runs OnAddressPermissionChanged for this
						// form.
						if (addressesAreUserSensitive && TryGetAddressDataObject(loadingEvent.Form, out IDataObject dataObject))
						{
							permissionChangeDelegate = (sender, eventArgs) =>
							{
								if (sender is IDataObject addressDataObject)
								{
									OnAddressPermissionChanged(loadingEvent.Form, addressDataObject);
								}
							};

							dataObject.ForeignEditPermissionChanged += permissionChangeDelegate;
						}

						return Task.CompletedTask;
					})
					.WithEventHandler<FormLoadedEvent>(loadedEvent =>
					{
						// The form opens with the default foreign edit permission, so the add
						// control of the permission widget starts hidden.
						// OnAddressPermissionChanged toggles it later.
						if (addressesAreUserSensitive)
						{
							SetPermissionWidgetReadOnly(loadedEvent.Form, readOnly: true);
						}

						return Task.CompletedTask;
					})
					.WithEventHandler<FormDismissedEvent>(dismissedEvent =>
					{
						if (addressesAreUserSensitive && permissionChangeDelegate != null && TryGetAddressDataObject(dismissedEvent.Form, out IDataObject addressDataObject))
						{
							addressDataObject.ForeignEditPermissionChanged -= permissionChangeDelegate;
							permissionChangeDelegate = null;
						}

						return Task.CompletedTask;
					}))
			);
		}

		public async Task<IAddressBookGroup[]> GetGroupsAsync()
		{
			return await _platformAddressBookHandler.GetGroupsAsync();
		}

		/// <summary>
		/// Pairs the group id, as a string, with its count so a caller can match concurrent results
		/// to their groups.
		/// </summary>
		public async Task<Tuple<string, int>> GetNumberOfContactsInGroupAsync(IAddressBookGroup group, CancellationToken? cancellationToken = null)
		{
			return new Tuple<string, int>(group.Id.ToString(), await _platformAddressBookHandler.GetNumberOfContactsInGroupAsync(group, cancellationToken));
		}

		public async Task<bool> GroupContainsContactsAsync(IAddressBookGroup group)
		{
			return await _platformAddressBookHandler.GroupContainsContacts(group);
		}

		public Task<bool> RequestAddressBookAccessAsync()
		{
			return _platformAddressBookHandler.CheckRightAsync();
		}

		/// <summary>
		/// Only the inner catch handles errors. The outer try/finally guarantees that the temporary
		/// folder is deleted and the running flag is cleared even if showing the failure
		/// notification throws.
		/// </summary>
		public async Task StartAddressImportAsync(IFormViewModel addressImportForm)
		{
			ImportIsRunning = true;
			ICrossPlatformFolder importFolder = null;

			try
			{
				try
				{
					IAddressBookGroup selectedGroup = GetSelectedGroup(addressImportForm);
					// ToArray takes the selection once. The result is null when the controls
					// widget or its selection is missing, and GetContactCountAsync then falls back
					// to the count of the whole group.
					IReadOnlyCollection<string> selectedContactsInGroup = GetSelectedContactsInGroup(addressImportForm)?.ToArray();

					int contactCount = 0;
					await addressImportForm.ExecuteWithProgressAsync(async () =>
					{
						contactCount = await GetContactCountAsync(selectedGroup, selectedContactsInGroup);
					});

					// With zero contacts the error dialog is shown and the form stays open,
					// because DismissAsync is never reached. No folder is created and no summary
					// is saved.
					if (contactCount == 0)
					{
						await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ContactImportNoContactsSelectedErrorMessage);
					}
					else
					{
						string[] tags = GetTags(addressImportForm) ?? Array.Empty<string>();

						bool importContactImages = GetImportContactImagesSetting(addressImportForm);
						bool ignoreDuplicates = GetIgnoreDuplicatesSetting(addressImportForm);

						// Default value, replaced below by the foreign edit permission of the
						// primary context's wrapped data object when one exists.
						ForeignEditPermission foreignEditPermission = ForeignEditPermission.ForeignEditPermissionDefault;

						IContextItemWithDataObject contextItemWithDataObject;

						if (addressImportForm.Context.TryGetPrimary(out contextItemWithDataObject))
						{

							if (contextItemWithDataObject?.DataObject?.WrappedDataObject != null)
							{
								foreignEditPermission =
									(ForeignEditPermission)contextItemWithDataObject?.DataObject?.WrappedDataObject
										.ForeignEditPermission;
							}
						}

						// A missing context or definition counts as user-sensitive. Example: a
						// user-sensitive type with the default permission gives private=true and
						// public=false, and the full-access users are read from the widget; a
						// non-sensitive type gives private=false, public=true and no users.
						bool addressesAreNotUserSensitive = contextItemWithDataObject?.DataObject?.ObjectTypeDefinition != null &&
						                                    !contextItemWithDataObject.DataObject.ObjectTypeDefinition.IsUserSensitive;
						bool importWithDefaultShareSettings = !addressesAreNotUserSensitive && foreignEditPermission == ForeignEditPermission.ForeignEditPermissionDefault;
						int[] usersWithFullAccess = importWithDefaultShareSettings ? GetUsersFromPermissionWidget(addressImportForm) : null;
						
						// Every value the import needs is read above this line, because the form
						// is dismissed here.
						await addressImportForm.DismissAsync();

						// Each run gets a fresh GUID and a folder of that name, so files from a
						// previous run are not reused. The finally block deletes the folder.
						ImportGuid = GUID.Generate();
						importFolder = _storageItemRepository.ImportFolder.GetSubFolder(ImportGuid);
						await importFolder.EnsureExistsAsync();

						ICrossPlatformFolder contactImageFolder = importFolder.GetSubFolder(CONTACT_IMAGE_FOLDER);
						await contactImageFolder.EnsureExistsAsync();

						AddressBookContacts contacts = await GetContactsAsync(selectedGroup, selectedContactsInGroup, contactImageFolder);
						IReadOnlyList<AddressBookContacts> contactsBatches = SplitContacts(contacts);
						
						int numberOfBatches = contactsBatches.Count;
						AddressImportResult importResult = null;

						for (int batchIndex = 0; batchIndex < numberOfBatches; batchIndex++)
						{
							AddressBookContacts batch = contactsBatches[batchIndex];

							// The suffix is added to the backend task name. Example: 1200 contacts
							// make 3 batches named " 1/3", " 2/3" and " 3/3", while a single batch
							// gets no suffix.
							string batchIndicator = numberOfBatches > 1 ? $" {batchIndex + 1}/{numberOfBatches}" : string.Empty;
							AddressImportResult batchImportResult;

							if (ignoreDuplicates)
							{
								batchImportResult = await ImportItemsWithDuplicateCheck(
									batch,
									tags,
									importWithDefaultShareSettings, 
									addressesAreNotUserSensitive,
									usersWithFullAccess,
									importFolder,
									batchIndicator);
							}
							else
							{
								batchImportResult = await ImportItemsWithoutDuplicateCheck(
									batch,
									tags,
									importWithDefaultShareSettings, 
									addressesAreNotUserSensitive,
									usersWithFullAccess,
									importFolder,
									batchIndicator);
							}

							// Images are uploaded batch by batch, after that batch's import, so
							// only records the backend reported as created are updated.
							if (importContactImages)
							{
								await UploadContactImageForImportedItems(batch, batchImportResult, contactImageFolder);
							}

							importResult = importResult == null
								? batchImportResult
								: MergeAddressImportResults(importResult, batchImportResult);
						}

						// Errors take precedence over duplicates, and duplicates over plain
						// success. The summary is saved only after the notification, and only on
						// this successful path.
						if (importResult != null && importResult.ImportErrors.Any())
						{
							ShowItemsFailedNotification(importResult);
						}
						else if (importResult != null && GetNumberOfDuplicates(importResult) > 0)
						{
							ShowImportSuccessfulWithDuplicatesNotification(importResult);
						}
						else
						{
							ShowImportSuccessfulNotification();
						}

						SaveImportResult(importResult, selectedGroup, ignoreDuplicates);
					}
				}
				catch (Exception ex)
				{
					// Any failure while reading, converting or importing is logged and ends in a
					// single failure notification. Batches that were already sent stay imported,
					// and no summary is written.
					Logger.Error("Address import failed:", ex);
					ShowImportFailedNotification();
				}
			}
			finally
			{
				// The folder is null when the run ended before it was created, and
				// CleanUpImportFolder then does nothing.
				await CleanUpImportFolder(importFolder);
				ImportIsRunning = false;
			}
		}

		/// <summary>
		/// An existing selection wins, even an empty one: zero selected ids count as 0, not as the
		/// group size.
		/// </summary>
		private async Task<int> GetContactCountAsync(IAddressBookGroup selectedGroup, IReadOnlyCollection<string> selectedContactsInGroup)
		{
			return selectedContactsInGroup?.Count ?? await _platformAddressBookHandler.GetNumberOfContactsInGroupAsync(selectedGroup, CancellationToken.None);
		}

		/// <summary>
		/// Writes fixed file names into the shared import folder, so each call overwrites the
		/// previous call's files. This holds only because every call is awaited before the next one
		/// starts.
		/// </summary>
		private async Task<AddressImportResult> ImportItemsWithoutDuplicateCheck(
			AddressBookContacts contacts,
			string[] tags,
			bool createPrivateRecords,
			bool createPublicRecords,
			int[] usersWithFullAccess,
			ICrossPlatformFolder importFolder,
			string keywordSuffix)
		{
			ICrossPlatformFile mappingsFile = await CreateMappingsFile(contacts, false, tags.Any(), importFolder);
			ICrossPlatformFile csvFile = await GenerateCsv(contacts, tags, importFolder);

			string importTaskName = Strings.ContactImportTaskLabel + keywordSuffix;

			AddressImportResult importResult = await _backend.ImportContacts(mappingsFile, csvFile, importTaskName, createPrivateRecords, createPublicRecords, usersWithFullAccess);

			return importResult;
		}
		
		/// <summary>
		/// Sends contacts that have every duplicate-check field as one duplicate-checked backend
		/// task, and the rest as a second, unchecked task. Example: of 10 contacts, 7 complete ones
		/// are checked and 3 are imported plainly, and the two results are merged. If none qualify,
		/// all 10 go unchecked.
		/// </summary>
		private async Task<AddressImportResult> ImportItemsWithDuplicateCheck(
			AddressBookContacts contacts,
			string[] tags,
			bool createPrivateRecords,
			bool createPublicRecords,
			int[] usersWithFullAccess,
			ICrossPlatformFolder importFolder,
			string keywordSuffix)
		{
			AddressBookContacts contactsWithDuplicateCheck = contacts.Where(HasAllInfoForDuplicateCheck);
			if (contactsWithDuplicateCheck != null && contactsWithDuplicateCheck.Any())
			{
				ICrossPlatformFile mappingsFile = await CreateMappingsFile(contactsWithDuplicateCheck, true, tags.Any(), importFolder);
				ICrossPlatformFile csvFile = await GenerateCsv(contactsWithDuplicateCheck, tags, importFolder);

				string importTaskWithDuplicateCheckName = Strings.ContactImportTaskWithDuplicateCheckLabel + keywordSuffix;

				AddressImportResult importResultWithDuplicateCheck =
					await _backend.ImportContacts(mappingsFile, csvFile, importTaskWithDuplicateCheckName, createPrivateRecords, createPublicRecords, usersWithFullAccess);

				// The remaining contacts are those whose GGUID is absent from the checked set.
				// Both tasks use the same batch suffix.
				AddressBookContacts contactsToImportWithoutDuplicateCheck = contacts.Where(x => contactsWithDuplicateCheck.All(y => y.GGUID != x.GGUID));
				if (!contactsToImportWithoutDuplicateCheck.Any())
				{
					return importResultWithDuplicateCheck;
				}

				AddressImportResult importResult = await ImportItemsWithoutDuplicateCheck(
					contactsToImportWithoutDuplicateCheck,
					tags,
					createPrivateRecords,
					createPublicRecords,
					usersWithFullAccess,
					importFolder, 
					keywordSuffix);

				return MergeAddressImportResults(importResultWithDuplicateCheck, importResult);
			}

			return await ImportItemsWithoutDuplicateCheck(
				contacts, 
				tags, 
				createPrivateRecords, 
				createPublicRecords, 
				usersWithFullAccess,
				importFolder, 
				keywordSuffix);
		}

		/// <summary>
		/// Counts are summed and every collection is combined with Union, which drops equal values.
		/// Two batches reporting an identical error string therefore yield one error, which also
		/// changes the duplicate count derived later.
		/// </summary>
		private AddressImportResult MergeAddressImportResults(AddressImportResult result1, AddressImportResult result2)
		{
			int numberOfRecordsInImportFile = result1.NumberOfRecordsInImportFile + result2.NumberOfRecordsInImportFile;
			IEnumerable<GUID> guids = result1.ImportTaskGguid.Union(result2.ImportTaskGguid);
			IEnumerable<GUID> importedGuids = result1.ImportedGuids.Union(result2.ImportedGuids);
			IEnumerable<FieldName> trimmedFields = result1.TrimmedFields.Union(result2.TrimmedFields);
			IEnumerable<string> failedSelectionValueMappings = result1.FailedSelectionValueMappings.Union(result2.FailedSelectionValueMappings);
			IEnumerable<string> importErrors = result1.ImportErrors.Union(result2.ImportErrors);
			IEnumerable<FieldName> failedFieldMappings = result1.FailedFieldMappings.Union(result2.FailedFieldMappings);
			return new AddressImportResult(
				numberOfRecordsInImportFile,
				guids,
				importedGuids,
				trimmedFields,
				failedSelectionValueMappings,
				importErrors,
				failedFieldMappings);
		}

		private bool HasAllInfoForDuplicateCheck(IDataObject contact)
		{
			// Whitespace-only values count as missing.
			return DuplicateCheckFieldNames.All(fieldName => !string.IsNullOrWhiteSpace(contact.GetField<string>(fieldName)));
		}

		/// <summary>
		/// The backend reports no duplicate count, so it is derived. Example: 500 records in the
		/// file, 480 imported and 5 errors give 15 duplicates.
		/// </summary>
		private int GetNumberOfDuplicates(AddressImportResult importResult)
		{
			int numberOfImportErrors = importResult.ImportErrors.Count();
			int numberOfImportedRecords = importResult.ImportedGuids.Count();
			int numberOfDuplicates = importResult.NumberOfRecordsInImportFile - numberOfImportedRecords - numberOfImportErrors;
			return numberOfDuplicates;
		}

		/// <summary>
		/// Stored as a JSON string, with the time as DateTime ticks. A null group or the "all
		/// contacts" group gets no groupName, which makes the later message use the all-contacts
		/// wording.
		/// </summary>
		private void SaveImportResult(AddressImportResult importResult, IAddressBookGroup group, bool duplicatesIgnored)
		{
			long timestamp = _dateTimeInfoProvider.Now.Ticks;
			int numberOfImportedContacts = importResult.ImportedGuids.Count();
			int numberOfAddressRecordsInFile = importResult.NumberOfRecordsInImportFile;

			JObject lastImportInfoParts = new JObject
			{
				["importTimeStamp"] = timestamp,
				["importedContacts"] = numberOfImportedContacts,
				["allContacts"] = numberOfAddressRecordsInFile,
				["duplicatesIgnored"] = duplicatesIgnored
			};

			// Only a named, specific group is recorded, so the stored summary never shows a group
			// name for an import of all contacts.
			if (group != null && !(group is AddressBookGroupAll))
			{
				lastImportInfoParts["groupName"] = group.Name;
			}

			_applicationStates.LastAddressImportInfo.Value = lastImportInfoParts.ToString();
		}

		/// <summary>
		/// Contacts skipped as duplicates or rejected by the backend are absent from ImportedGuids,
		/// so no upload is attempted for them. Uploads run one at a time.
		/// </summary>
		private async Task UploadContactImageForImportedItems(AddressBookContacts contacts, AddressImportResult importResult, ICrossPlatformFolder contactImageFolder)
		{
			foreach (DataObject item in contacts.Where(item => importResult.ImportedGuids.Any(importGuids => importGuids.Equals(item.GGUID))))
			{
				await UploadContactImageAsync(item, contactImageFolder);
			}
		}

		/// <summary>
		/// A contact without an image file is skipped. Failures are logged and swallowed per
		/// contact, so one bad upload neither stops the others nor fails the import.
		/// </summary>
		private async Task UploadContactImageAsync(IDataObject dataObject, ICrossPlatformFolder contactImageFolder)
		{
			try
			{
				ICrossPlatformFile contactImageFile = contactImageFolder.GetFile(dataObject.GGUID);
				if (!await contactImageFile.ExistsAsync())
				{
					return;
				}

				// The freshly created record is fetched with only its Gguid field to obtain the
				// current ETag, which is sent with the upload. The content type is always
				// image/jpeg.
				string eTag = await LoadEtag(ObjectTypeNames.Address, dataObject.GGUID);

				await _backend.UploadAddressImage(dataObject.GGUID, new GenericFileStreamProvider(contactImageFile), "image/jpeg", eTag);
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to upload contact image during contacts import", ex);
			}
		}

		private async Task<string> LoadEtag(ObjectTypeName objectTypeName, GUID gguid)
		{
			IDataObject addressObject = await _backend.GetDataObject(objectTypeName, gguid, false, false, false, new[] { FieldNames.Gguid });
			return addressObject.ETag;
		}

		/// <summary>
		/// A null result from the handler becomes an empty collection. The image folder is passed
		/// along, so the handler writes images where UploadContactImageAsync expects them.
		/// </summary>
		private async Task<AddressBookContacts> GetContactsAsync(IAddressBookGroup group, IEnumerable<string> selectedContactIds, ICrossPlatformFolder contactImageFolder)
		{
			AddressBookContacts addressBookContacts = await _platformAddressBookHandler.ReadContactsAsync(group, contactImageFolder, selectedContactIds);
			return addressBookContacts ?? new AddressBookContacts();
		}
		
		private IAddressBookGroup GetSelectedGroup(IFormViewModel addressImportForm)
		{
			return GetAddressImportControls(addressImportForm)?.CurrentGroup;
		}

		private IEnumerable<string> GetSelectedContactsInGroup(IFormViewModel addressImportForm)
		{
			return GetAddressImportControls(addressImportForm)?.SelectedContactIdsInCurrentGroup;
		}

		/// <summary>
		/// Comparing with true turns a missing widget into false.
		/// </summary>
		private bool GetImportContactImagesSetting(IFormViewModel addressImportForm)
		{
			return GetAddressImportControls(addressImportForm)?.ImportContactImages == true;
		}

		private bool GetIgnoreDuplicatesSetting(IFormViewModel addressImportForm)
		{
			return GetAddressImportControls(addressImportForm)?.IgnoreDuplicates == true;
		}

		/// <summary>
		/// Flattens all tag groups into their titles. The result is null when the form, the widget
		/// or its groups are missing, and the caller substitutes an empty array.
		/// </summary>
		private string[] GetTags(IFormViewModel addressImportForm)
		{
			return addressImportForm?.FindWidgetByType<TagsViewModel>()?.TagGroups?.SelectMany(tagGroup => tagGroup)
				.Select(tag => tag.Title)
				.ToArray();
		}

		private AddressImportControlsViewModel GetAddressImportControls(IFormViewModel addressImportForm)
		{
			return addressImportForm?.FindWidgetByType<AddressImportControlsViewModel>();
		}

		/// <summary>
		/// Deletion errors are logged and not rethrown, so the caller's finally block still clears
		/// the running flag.
		/// </summary>
		private async Task CleanUpImportFolder(ICrossPlatformFolder importFolder)
		{
			try
			{
				if (importFolder != null)
				{
					await importFolder.DeleteAsync();
				}
			}
			catch (Exception e)
			{
				Logger.Error("Error deleting address import folder", e);
			}
		}

		private void ShowImportSuccessfulNotification()
		{
			var notification = new NotificationViewModel(Strings.ContactImportSuccessMessage, "notification_icon_hint", null);
			_windowManager.ShowNotification(notification);
		}

		/// <summary>
		/// Uses the singular text for exactly one imported contact and the formatted plural
		/// otherwise, then appends the duplicates sentence.
		/// </summary>
		private void ShowImportSuccessfulWithDuplicatesNotification(AddressImportResult importResult)
		{
			int numberOfImportedContacts = importResult.ImportedGuids.Count();
			int numberOfDuplicates = GetNumberOfDuplicates(importResult);
			string notificationMessage = numberOfImportedContacts == 1
				? Strings.ContactImportSuccessOneItemMessage
				: string.Format(Strings.ContactImportSuccessMultipleItemsMessage, numberOfImportedContacts);
			if (numberOfDuplicates > 0)
			{
				notificationMessage += " " + GetDuplicatesIgnoredMessage(numberOfDuplicates);
			}
			var notification = new NotificationViewModel(notificationMessage, "notification_icon_hint", null);
			_windowManager.ShowNotification(notification);
		}

		private void ShowImportFailedNotification()
		{
			var notification = new NotificationViewModel(Strings.ContactImportFailedMessage, "notification_icon_error", null);
			_windowManager.ShowNotification(notification);
		}

		/// <summary>
		/// The error count is the number of entries in the merged ImportErrors, after Union has
		/// removed equal strings.
		/// </summary>
		private void ShowItemsFailedNotification(AddressImportResult importResult)
		{
			int numberOfItemsFailedToImport = importResult.ImportErrors.Count();
			string notificationMessage = numberOfItemsFailedToImport == 1
				? Strings.ContactImportOneFailedMessage
				: string.Format(Strings.ContactImportMultipleFailedMessage, numberOfItemsFailedToImport);
			int numberOfDuplicates = GetNumberOfDuplicates(importResult);
			if (numberOfDuplicates > 0)
			{
				notificationMessage += " " + GetDuplicatesIgnoredMessage(numberOfDuplicates);
			}
			var notification = new NotificationViewModel(notificationMessage, "notification_icon_error", null);
			_windowManager.ShowNotification(notification);
		}

		private string GetDuplicatesIgnoredMessage(int numberOfDuplicates)
		{
			return numberOfDuplicates == 1
				? Strings.ContactImportDuplicatesIgnoredOneItemMessage
				: string.Format(Strings.ContactImportDuplicatesIgnoredMultipleItemsMessage, numberOfDuplicates);
		}

		/// <summary>
		/// Comma-separated. The tags go to the converter together with the contacts.
		/// </summary>
		private async Task<ICrossPlatformFile> GenerateCsv(AddressBookContacts contacts, string[] tags, ICrossPlatformFolder importFolder)
		{
			ICrossPlatformFile csvFile = importFolder.GetFile("fields.csv");
			await _csvConverter.ConvertToCsvAsync(ObjectTypeNames.Address, contacts, ",", csvFile, tags);
			return csvFile;
		}
		
		private async Task<ICrossPlatformFile> CreateMappingsFile(AddressBookContacts contacts, bool ignoreDuplicates, bool hasTags, ICrossPlatformFolder importFolder)
		{
			ICrossPlatformFile mappingsFile = importFolder.GetFile("mappings.xml");
			await _mappingsFileGenerator.CreateMappingsFile(contacts, mappingsFile, ignoreDuplicates, hasTags);
			return mappingsFile;
		}

		/// <summary>
		/// Limits each CSV to 500 data rows. Example: 1201 contacts give (1201+499)/500 = 3 batches
		/// of 500, 500 and 201. Exactly 500 contacts give one batch, and zero contacts give one
		/// empty batch.
		/// </summary>
		private IReadOnlyList<AddressBookContacts> SplitContacts(AddressBookContacts contacts)
		{
			const int MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE = 500;

			if (contacts.Count <= MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE)
			{
				return new[]{ contacts };
			}
			else
			{
				int numberOfBatches = (contacts.Count + MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE - 1) / MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE;
				return Enumerable.Range(0, numberOfBatches).Select(batchIndex =>
				{
					int rangeStart = batchIndex * MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE;
					int count = Math.Min(MAX_CSV_DATA_ROWS_WITH_ONE_MAPPING_FILE, contacts.Count - rangeStart);
					return contacts.GetRange(rangeStart, count);
				}).ToArray();
			}
		}

		/// <summary>
		/// Returns null when nothing is stored, when the JSON fails to parse, or when either line
		/// comes out empty. Otherwise it returns exactly two lines, the time line and the counts
		/// line.
		/// </summary>
		public IEnumerable<string> GetLastAddressImportInfoMessage()
		{
			string lastImportInfoString = _applicationStates.LastAddressImportInfo.Value;
			if (string.IsNullOrEmpty(lastImportInfoString))
			{
				return null;
			}

			JObject lastImportInfoParts;
			try
			{
				lastImportInfoParts = JObject.Parse(lastImportInfoString);
			}
			catch (Exception)
			{
				return null;
			}

			string firstLine = GenerateImportInfoFirstLine(lastImportInfoParts);
			// Joins the counts sentence with the optional duplicates sentence. When the counts are
			// missing the iterator yields nothing, so the join is empty and the method returns
			// null.
			string secondLine = string.Join(" ", GenerateImportInfoSecondLineSentences(lastImportInfoParts));

			if (string.IsNullOrEmpty(firstLine) || string.IsNullOrEmpty(secondLine))
			{
				return null;
			}

			return new[] { firstLine, secondLine };
		}

		/// <summary>
		/// Turns the stored ticks back into a DateTime and formats it with the short date and time
		/// pattern of the device's format culture.
		/// </summary>
		private string GenerateImportInfoFirstLine(JObject lastImportInfoParts)
		{
			JToken timestampToken;
			if (!lastImportInfoParts.TryGetValue("importTimeStamp", out timestampToken))
			{
				return null;
			}

			DateTime importDateTime = new DateTime(timestampToken.Value<long>());
			return string.Format(Strings.ContactImportNotificationFirstLine, importDateTime.ToString("g", _deviceInfoProvider.FormatCulture));
		}

		private IEnumerable<string> GenerateImportInfoSecondLineSentences(JObject lastImportInfoParts)
		{
			JToken importedContacts;
			JToken allContacts;
			if (!lastImportInfoParts.TryGetValue("importedContacts", out importedContacts) || !lastImportInfoParts.TryGetValue("allContacts", out allContacts))
			{
				yield break;
			}

			int numberOfImportedContacts = importedContacts.Value<int>();
			int numberOfAllContacts = allContacts.Value<int>();

			if (lastImportInfoParts.TryGetValue("groupName", out JToken groupName))
			{
				// The group name is wrapped in double quotes before it goes into the message.
				yield return string.Format(Strings.ContactImportNotificationSecondLineForContactGroup, numberOfImportedContacts, numberOfAllContacts, $"\"{groupName.Value<string>()}\"");
			}
			else
			{
				yield return string.Format(Strings.ContactImportNotificationSecondLineForAllContacts, numberOfImportedContacts, numberOfAllContacts);
			}

			// Shown only when duplicates were being ignored and fewer contacts were imported than
			// the file held. Example: 20 in file and 17 imported give 3, which is the plain
			// difference of the two stored counts.
			if (numberOfImportedContacts < numberOfAllContacts && lastImportInfoParts.TryGetValue("duplicatesIgnored", out JToken duplicatesIgnoredToken) && duplicatesIgnoredToken.Value<bool>())
			{
				yield return GetDuplicatesIgnoredMessage(numberOfAllContacts - numberOfImportedContacts);
			}
		}

		/// <summary>
		/// Writing an empty string makes GetLastAddressImportInfoMessage return null until the next
		/// import saves a new summary.
		/// </summary>
		public void DismissLastAddressImportInfoMessage()
		{
			_applicationStates.LastAddressImportInfo.Value = string.Empty;
		}

		public async Task<IReadOnlyList<ImportContactShortInfo>> GetContactsShortInfoInGroup(IAddressBookGroup @group)
		{
			return await _platformAddressBookHandler.ReadContactsShortInfoAsync(group);
		}

		/// <summary>
		/// Returns false when the form, its context, the primary item or the wrapped data object is
		/// missing.
		/// </summary>
		private bool TryGetAddressDataObject(IFormViewModel addressImportForm, out IDataObject addressDataObject)
		{
			addressDataObject = null;

			if (addressImportForm?.Context == null || !addressImportForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
			{
				return false;
			}

			addressDataObject = contextItemWithDataObject.DataObject?.WrappedDataObject;
			return addressDataObject != null;
		}

		/// <summary>
		/// Example: the user adds a colleague, then switches back to the default permission. The
		/// widget's add control is hidden again and the list is reset to owner-only full access. A
		/// list that already holds just the owner is left unchanged.
		/// </summary>
		private void OnAddressPermissionChanged(IFormViewModel addressImportForm, IDataObject addressDataObject)
		{
			bool readOnly = addressDataObject.ForeignEditPermission == (int)ForeignEditPermission.ForeignEditPermissionDefault;
			SetPermissionWidgetReadOnly(addressImportForm, readOnly);

			if (readOnly && (addressDataObject.Permissions.Count != 1 || addressDataObject.Permissions.First().RightOwnerGguid != _session.Owner.Guid))
			{
				addressDataObject.Permissions.Replace(new[]
				{
					new Permission
					{
						RightOwnerGguid = _session.Owner.Guid,
						AccessRight = (Permission.Right)PermissionRight.FullAccess
					}
				});
			}
		}

		/// <summary>
		/// Read-only here means only that the add control is hidden. A form without the widget is
		/// left as it is.
		/// </summary>
		private void SetPermissionWidgetReadOnly(IFormViewModel addressImportForm, bool readOnly)
		{
			PermissionOwnersListByRightViewModel permissionWidget = addressImportForm.FindWidgetByType<PermissionOwnersListByRightViewModel>();
			if (permissionWidget != null)
			{
				permissionWidget.AddIsVisible = !readOnly;
			}
		}

		/// <summary>
		/// Collects the owner ids listed in the permission widget, skipping null items, zero ids
		/// and the session owner. Returns null when the widget is missing.
		/// </summary>
		private int[] GetUsersFromPermissionWidget(IFormViewModel addressImportForm)
		{
			PermissionOwnersListByRightViewModel permissionWidget = addressImportForm.FindWidgetByType<PermissionOwnersListByRightViewModel>();
			IReadOnlyList<IInternalPermissionItemViewModel> permissionItems = permissionWidget?.Items;
			return permissionItems?.Where(item => item != null && item.OwnerOid != 0 && item.OwnerOid != _session.Owner.Oid).Select(item => item.OwnerOid).ToArray();
		}
	}
}

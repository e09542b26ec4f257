/*
 * Creates an address record from a scanned business card. It checks the create permission and
 * whether editing is available, copies the card's fields into a private entry, and strips or
 * normalizes fields the address schema does not accept, saving what was dropped into the notes
 * field. For a person it first opens a company search form and awaits its dismissal through a
 * TaskCompletionSource. Depending on the result it creates a company, a contact, or a contact
 * person linked to a company, all by running new-record commands. If the record is created and the
 * card has an image, it also creates and saves an archive document holding that image under the
 * new address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using VelreRa.Data;
using VelreRa.Logging;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation
{
    /// <summary>
    /// Stateless apart from injected services, so one instance can serve several creations; each
    /// call carries its own state in a BusinessCardCreationEntry.
    /// </summary>
    public class BusinessCardAddressCreationService : IBusinessCardAddressCreationService
    {
        private static readonly ILogger Logger = LogManager.Get<BusinessCardAddressCreationService>();

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IWindowManager _windowManager;
        private readonly INavigationService _navigationService;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IAppSpecificStrings _appSpecificStrings;

        public BusinessCardAddressCreationService(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            INavigationService navigationService,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IPopupViewModelFactory popupViewModelFactory,
            IAppSpecificStrings appSpecificStrings)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _availabilitySet = availabilitySet;
            _windowManager = windowManager;
            _navigationService = navigationService;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _appSpecificStrings = appSpecificStrings;
        }

        /// <summary>
        /// Each failed guard returns null. A missing card or field set returns silently; the
        /// permission and availability failures show an error dialog first. The optional arguments
        /// flow into the entry: a custom command id replaces the default new-record command, the
        /// configurator can adjust the initialization parameters last, and skipCompanyAssignment
        /// suppresses the company search.
        /// </summary>
        public async Task<ICoreDataObject> CreateAddressAsync(BusinessCardDataObject businessCardDataObject,
            string newCommandId = null,
            Action<DataObjectInitializationParametersBuilder> newAddressInitializationParametersConfigurator = null,
            bool skipCompanyAssignment = false)
        {
            if (businessCardDataObject?.Fields == null)
            {
                return null;
            }

            // The address type definition found here is passed on, because CorrectFields validates
            // every card field against its field definitions.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var addressObjectTypeDefinition) ||
                !addressObjectTypeDefinition.CanCreate)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageNoPermission);

                return null;
            }

            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.VCardImportOfflineMessage);

                return null;
            }

            // The entry copies the card's field dictionary, so the corrections below never change
            // the caller's BusinessCardDataObject.
            var creationEntry = new BusinessCardCreationEntry(businessCardDataObject,
                newCommandId,
                newAddressInitializationParametersConfigurator);

            return await CreateAddressAsync(creationEntry, addressObjectTypeDefinition, skipCompanyAssignment);
        }

        private async Task<ICoreDataObject> CreateAddressAsync(BusinessCardCreationEntry creationEntry,
            IObjectTypeDefinition addressObjectTypeDefinition,
            bool skipCompanyAssignment)
        {
            // Fields are corrected before the company search. The search text therefore comes from
            // the corrected company name: if that field was removed as unknown, the search starts
            // empty. IsCompany was computed in the entry's constructor, so the correction cannot
            // change which branch is taken.
            CorrectFields(creationEntry, addressObjectTypeDefinition);

            ICoreDataObject companyCoreDataObject = null;

            if (!skipCompanyAssignment && !creationEntry.IsCompany)
            {
                try
                {
                    companyCoreDataObject = await GetCompanyToAssignAsync(creationEntry, GetCompanyName(creationEntry.Fields));
                }
                catch (OperationCanceledException)
                {
                    return null;
                }
            }

            // A null result means the command did not succeed or produced no NewCommandResult. In
            // that case no business card document is attempted.
            var addressCoreDataObject = await CreateAddressAsync(creationEntry, companyCoreDataObject);
            if (addressCoreDataObject != null)
            {
                await CreateBusinessCardDocumentAsync(addressCoreDataObject, creationEntry.BusinessCardImageFile);
            }
            return addressCoreDataObject;
        }

        /// <summary>
        /// Each card field takes one of four paths: unknown to the address schema, removed; not
        /// editable for organizations on a company card, removed; has a possible-value cardinality,
        /// checked against the value list; otherwise kept unchanged. Removed entries are collected
        /// as "name: value" lines and appended to Notes2, so no scanned data is lost.
        /// </summary>
        private void CorrectFields(BusinessCardCreationEntry creationEntry, IObjectTypeDefinition addressObjectTypeDefinition)
        {
            var removedFieldsTextBuilder = new StringBuilder();
            // The keys are copied to an array because the loop removes and reassigns entries, and
            // changing a Dictionary while enumerating its live key collection throws.
            foreach (var fieldName in creationEntry.Fields.Keys.ToArray())
            {
                if (!addressObjectTypeDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition))
                {
                    RemoveField(creationEntry.Fields, fieldName, removedFieldsTextBuilder);
                    continue;
                }

                if (creationEntry.IsCompany && !IsEditableForOrganization(fieldDefinition))
                {
                    RemoveField(creationEntry.Fields, fieldName, fieldDefinition, removedFieldsTextBuilder);
                    continue;
                }

                if (fieldDefinition.PossibleValueCardinality != null)
                {
                    HandleSuggestedFieldValue(creationEntry.Fields, fieldName, fieldDefinition, removedFieldsTextBuilder);
                }
            }

            if (removedFieldsTextBuilder.Length == 0)
            {
                return;
            }

            // An existing note gets a newline so the removed-field block starts on its own line.
            // For example, "met at fair" plus removed lines "FAX: 1" and "X: 2" becomes "met at
            // fair", newline, "FAX: 1", newline, "X: 2". Trim drops only the trailing newline from
            // the last AppendLine.
            if (creationEntry.Fields.ContainsKey(FieldNames.Notes2))
            {
                creationEntry.Fields[FieldNames.Notes2] = creationEntry.Fields[FieldNames.Notes2] + Environment.NewLine;
            }
            else
            {
                creationEntry.Fields[FieldNames.Notes2] = string.Empty;
            }

            creationEntry.Fields[FieldNames.Notes2] = creationEntry.Fields[FieldNames.Notes2] +
                removedFieldsTextBuilder.ToString().Trim();
        }

        /// <summary>
        /// A field with no address field relation counts as editable for organizations. Only a
        /// relation whose EditableForOrganisations flag is false causes removal on company cards.
        /// </summary>
        private static bool IsEditableForOrganization(IFieldDefinition fieldDefinition) =>
            fieldDefinition?.AddressFieldRelation == null || fieldDefinition.AddressFieldRelation.EditableForOrganisations;

        /// <summary>
        /// Matches the card value against the definition's possible values, first by database value
        /// and then by display value, and stores the matching database value. For example, a card
        /// value equal to an entry's display value "A", whose database value is 7, is replaced by
        /// 7. With no match the value stays if custom values are allowed and is removed otherwise.
        /// An empty or null value list always removes the field.
        /// </summary>
        private void HandleSuggestedFieldValue(Dictionary<FieldName, object> fields, FieldName fieldName, IFieldDefinition fieldDefinition,
            StringBuilder removedFieldsTextBuilder)
        {
            if (!(fieldDefinition.PossibleValues?.Any() ?? false))
            {
                RemoveField(fields, fieldName, fieldDefinition, removedFieldsTextBuilder);
                return;
            }

            var possibleValue = fieldDefinition.PossibleValues.FirstOrDefault(pv =>
                  pv.GetDatabaseValue<object>().Equals(fields[fieldName]))
                ??
                fieldDefinition.PossibleValues.FirstOrDefault(pv =>
                    pv.GetDisplayValue<object>().Equals(fields[fieldName]));

            if (possibleValue == null)
            {
                if (fieldDefinition.CustomValueAllowed)
                {
                    return;
                }

                RemoveField(fields, fieldName, fieldDefinition, removedFieldsTextBuilder);
                return;
            }

            fields[fieldName] = possibleValue.GetDatabaseValue<object>();
        }

        /// <summary>
        /// Used for fields with no definition, so the raw field name labels the note line.
        /// </summary>
        private void RemoveField(Dictionary<FieldName, object> fields, FieldName fieldName,
            StringBuilder removedFieldsTextBuilder)
        {
            removedFieldsTextBuilder.AppendLine($"{fieldName}: {fields[fieldName]}");
            fields.Remove(fieldName);
        }

        /// <summary>
        /// Uses the definition's display name when it has one, and falls back to the raw field name
        /// otherwise.
        /// </summary>
        private void RemoveField(Dictionary<FieldName, object> fields, FieldName fieldName, IFieldDefinition fieldDefinition,
            StringBuilder removedFieldsTextBuilder)
        {
            removedFieldsTextBuilder.AppendLine($"{fieldDefinition.DisplayName ?? (string) fieldName}: {fields[fieldName]}");
            fields.Remove(fieldName);
        }

        /// <summary>
        /// Non-string or missing company names give an empty string, which later prefills the
        /// company search with no text.
        /// </summary>
        private string GetCompanyName(Dictionary<FieldName, object> fields)
        {
            if (fields.TryGetValue(FieldNames.Address.CompanyName, out var value) && value is string str)
            {
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Navigation returns at once, so the caller awaits the TaskCompletionSource's task. Only
        /// the FormDismissedEvent handler completes it, with a company, with null for "no company",
        /// or as canceled. The form is titled for company assignment, and its search box is
        /// prefilled with the card's company name.
        /// </summary>
        private Task<ICoreDataObject> GetCompanyToAssignAsync(BusinessCardCreationEntry creationEntry, string companyName)
        {
            var taskCompletionSource = new TaskCompletionSource<ICoreDataObject>();

            _navigationService.Navigate(
                sourceForm: null,
                intentProperty: new IntentProperty("dorvalin.internal.ShowBusinessCardCompanyAssignmentSearch"),
                navigationOptions: new NavigationOptions().WithFormParameters(formParameters =>
                {
                    formParameters.WithEventHandler<FormDismissedEvent>(dismissedEvent =>
                        CompanyAssignmentDismissedAsync(dismissedEvent.Result,
                            creationEntry,
                            taskCompletionSource));

                    formParameters.WithParameter(new TitleFormParameter(_appSpecificStrings.AddressAssignCompany));
                    formParameters.WithParameter(new SearchFormParameter(companyName, false));
                }));

            return taskCompletionSource.Task;
        }

        private async Task CompanyAssignmentDismissedAsync(ModalFormResult modalFormResult,
            BusinessCardCreationEntry creationEntry, TaskCompletionSource<ICoreDataObject> taskCompletionSource)
        {
            // Only a Negative result cancels the creation; any other dismissal type is treated as
            // a selection, even one that carries no result object.
            if (modalFormResult.Type == ModalFormResultType.Negative)
            {
                taskCompletionSource.SetCanceled();
                return;
            }

            try
            {
                var companyCoreDataObject = await GetCompanyFromAssignmentResultAsync(modalFormResult, creationEntry);
                taskCompletionSource.SetResult(companyCoreDataObject);
            }
            catch (Exception ex)
            {
                Logger.Error("Error handling company assignment.", ex);
                taskCompletionSource.SetResult(null);
            }
        }

        private async Task<ICoreDataObject> GetCompanyFromAssignmentResultAsync(ModalFormResult modalFormResult,
            BusinessCardCreationEntry creationEntry)
        {
            // A DataObjectResult means an existing company was picked. It is reloaded from the
            // repository by its type and GGUID instead of using the object carried in the form
            // result.
            if (modalFormResult.TryGetResultObject<DataObjectResult>(out var dataObjectResult))
            {
                // existing company
                return await LoadCoreDataObjectAsync(dataObjectResult.CoreDataObject.ObjectType,
                        dataObjectResult.CoreDataObject.GGUID);
            }
            if (modalFormResult.TryGetResultObject<BusinessCardCompanyAssignmentResult>(out var businessCardCompanyAssignmentResult) &&
                businessCardCompanyAssignmentResult.CreateNewCompany)
            {
                // new company via search input
                return await CreateNewCompanyForAssignmentAsync(businessCardCompanyAssignmentResult.CompanyName, creationEntry);
            }

            // no company
            return null;
        }

        /// <summary>
        /// Builds parameters holding the typed company name plus the card's postal fields, then
        /// runs the new-company command. It returns null if that command does not succeed.
        /// </summary>
        private async Task<ICoreDataObject> CreateNewCompanyForAssignmentAsync(string companyName, BusinessCardCreationEntry creationEntry)
        {
            var initializationParametersBuilder = new DataObjectInitializationParametersBuilder();
            SetNewCompanyFields(initializationParametersBuilder, companyName, creationEntry);
            return await ExecuteNewCommandAsync("smartdesign.address.new_company", initializationParametersBuilder.Build());
        }

        private void SetNewCompanyFields(DataObjectInitializationParametersBuilder initializationParametersBuilder, string companyName,
            BusinessCardCreationEntry creationEntry)
        {
            // Only these street, postal code, PO box, town, state and country fields are copied to
            // the new company. Fields the card lacks are skipped, not set to null.
            var fieldsToSet = new[]
            {
                (FieldName) "STREET1",
                (FieldName) "ZIP1",
                (FieldName) "POBOXZIP1",
                (FieldName) "POBOX1",
                (FieldName) "TOWN1",
                (FieldName) "GWSTATE1",
                (FieldName) "COUNTRY1"
            };

            // The company name comes from the search input, which the user may have edited, not
            // from the card's company name field. An empty input leaves the name unset.
            if (!string.IsNullOrEmpty(companyName))
            {
                initializationParametersBuilder.SetFieldValue((FieldName) "COMPNAME", companyName);
            }

            foreach (var fieldName in fieldsToSet)
            {
                if (creationEntry.Fields.TryGetValue(fieldName, out var value))
                {
                    initializationParametersBuilder.SetFieldValue(fieldName, value);
                }
            }
        }

        private Task<ICoreDataObject> CreateAddressAsync(BusinessCardCreationEntry creationEntry,
            ICoreDataObject parentCompanyCoreDataObject)
        {
            // The profile image, if present, becomes the stream provider of the new record. The
            // caller's configurator runs after the card fields are set, so it can overwrite any of
            // them.
            var initializationParametersBuilder = new DataObjectInitializationParametersBuilder()
                .SetFieldValues(creationEntry.Fields)
                .SetStreamProvider(CreateStreamProvider(creationEntry.ProfileImageFile));

            creationEntry.InitializationParametersConfigurator?.Invoke(initializationParametersBuilder);

            var initializationParameters = initializationParametersBuilder.Build();

            // Company cards never receive a parent company, because the assignment step is skipped
            // for them. A person with a chosen or new company becomes a contact person; a person
            // without one becomes a standalone contact.
            if (creationEntry.IsCompany)
            {
                return CreateAddressAsync(creationEntry, initializationParameters, "smartdesign.address.new_company");
            }

            return parentCompanyCoreDataObject != null
                ? CreateContactPersonAsync(creationEntry, initializationParameters, parentCompanyCoreDataObject)
                : CreateAddressAsync(creationEntry, initializationParameters, "smartdesign.address.new_contact");
        }

        /// <summary>
        /// A non-empty custom command id from the caller replaces the default command id, for
        /// companies and contacts alike.
        /// </summary>
        private Task<ICoreDataObject> CreateAddressAsync(BusinessCardCreationEntry creationEntry, IDataObjectInitializationParameters initializationParameters, string defaultNewCommandId)
        {
            var newCommandId = string.IsNullOrEmpty(creationEntry.CustomNewCommandId)
                ? defaultNewCommandId
                : creationEntry.CustomNewCommandId;

            return ExecuteNewCommandAsync(newCommandId, initializationParameters);
        }

        private Task<ICoreDataObject> CreateContactPersonAsync(BusinessCardCreationEntry creationEntry,
            IDataObjectInitializationParameters initializationParameters, ICoreDataObject parentCompanyCoreDataObject)
        {
            var commandId = string.IsNullOrEmpty(creationEntry.CustomNewCommandId)
                ? "smartdesign.address.new_contact_person"
                : creationEntry.CustomNewCommandId;

            // The company link is passed only to commands whose id ends in ".new_contact_person",
            // compared case-insensitively. Any other custom command id runs as a plain new-record
            // command, and the chosen company is not attached.
            if (commandId.EndsWith(".new_contact_person", StringComparison.OrdinalIgnoreCase))
            {
                return ExecuteCommandAsync<NewAddressContactPersonCommandParameters>(commandId, parameters =>
                {
                    parameters.CompanyCoreDataObject = parentCompanyCoreDataObject;
                    parameters.InitializationParameters = initializationParameters;
                });
            }

            return ExecuteNewCommandAsync(commandId, initializationParameters);
        }

        private Task<ICoreDataObject> ExecuteNewCommandAsync(string newCommandId, IDataObjectInitializationParameters initializationParameters)
        {
            return ExecuteCommandAsync<NewCommandParameters>(newCommandId, parameters =>
            {
                parameters.InitializationParameters = initializationParameters;
                // Navigation is turned off so the command only creates the record. The created
                // object is returned to this service, which still has to add the document.
                parameters.NavigateToRecordAfterCreation = false;
            });
        }

        private async Task<ICoreDataObject> ExecuteCommandAsync<TCommandParameters>(string commandId,
            CommandParametersOverride<TCommandParameters> parametersOverride)
            where TCommandParameters : CommandParameters
        {
            // The command runs with the default empty execution context. Only a Success state
            // together with a NewCommandResult yields an object; every other outcome returns null.
            var commandResult = await _commandHandlerFactory.ExecuteOnceAsync(commandId, EmptyCommandExecutionContext.Default, parametersOverride);

            if (commandResult.State == CommandResultState.Success && commandResult is NewCommandResult newCommandResult)
            {
                return newCommandResult.CoreDataObject;
            }

            return null;
        }

        private async Task CreateBusinessCardDocumentAsync(ICoreDataObject addressCoreDataObject,
            ICrossPlatformFile businessCardImageFile)
        {
            // Without an image no document is created, and a missing type or create right for
            // documents skips it silently. The address has already been created at this point, so
            // neither case is reported.
            if (businessCardImageFile == null)
            {
                return;
            }

            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document,
                    out var documentObjectTypeDefinition) ||
                !documentObjectTypeDefinition.CanCreate)
            {
                return;
            }

            var documentCoreDataObject =
                await CreateBusinessCardDocumentAsync(
                        addressCoreDataObject,
                        documentObjectTypeDefinition.ObjectType,
                        businessCardImageFile);

            await SaveBusinessCardAsync(documentCoreDataObject);
        }

        private async Task<ICoreDataObject> CreateBusinessCardDocumentAsync(ICoreDataObject addressCoreDataObject,
            ObjectType documentObjectType, ICrossPlatformFile businessCardImageFile)
        {
            // The document is created for editing and filled by the archive document initializers.
            // It is parented to the new address, its content comes from the image stream, and it
            // gets a default keyword name and a file type taken from the image.
            var documentCoreDataObject = _coreDataObjectFactory.CreateNewForEditing(documentObjectType);

            var documentInitializer =
                _dataObjectInitializerFactory.CreateArchiveDocumentInitializers(documentCoreDataObject.ObjectType);

            var initializationParameters = new DataObjectInitializationParametersBuilder()
                .SetDirectAncestor(_dataObjectRepository, addressCoreDataObject)
                .SetStreamProvider(CreateStreamProvider(businessCardImageFile))
                .SetFieldValue(FieldNames.Keyword, Strings.BusinessCardDocumentDefaultName)
                .SetFieldValue(FieldNames.Document.FileType, ExtractBusinessCardFileType(businessCardImageFile))
                .Build();

            await documentInitializer.InitializeDataObjectAsync(documentCoreDataObject, initializationParameters);

            return documentCoreDataObject;
        }

        private string ExtractBusinessCardFileType(ICrossPlatformFile businessCardImageFile)
        {
            // The MIME subtype becomes the file type, for example "image/png" gives "PNG" and
            // "image/jpeg" gives "JPG". A value that does not split into exactly two parts,
            // including an empty one, falls back to the file extension without its dot.
            var mimetypeTokens = (businessCardImageFile?.ContentType.MimeType ?? string.Empty).Split('/');
            if (mimetypeTokens.Length == 2)
            {
                var tmpFileFormat = mimetypeTokens[1].ToUpperInvariant();

                // jpeg is not supported for document file format
                return tmpFileFormat == "JPEG" ? "JPG" : tmpFileFormat;
            }

            return (businessCardImageFile?.GetExtensionWithoutDot() ?? string.Empty);
        }

        /// <summary>
        /// A progress popup covers the non-interactive save. Save errors are logged and swallowed,
        /// so the address created earlier is still returned. The finally block closes the popup on
        /// success and on failure.
        /// </summary>
        private async Task SaveBusinessCardAsync(ICoreDataObject documentCoreDataObject)
        {
            var popup = ProgressPopupBuilder.CreateWithCaption(Strings.BusinessCardClassifying)
                .Build(_popupViewModelFactory, _windowManager);

            popup.Show();

            try
            {
                await _dataObjectRepository.UpdateAsync(documentCoreDataObject, interactive: false);
            }
            catch (Exception ex)
            {
                Logger.Error("Error creating business card image document.", ex);
            }
            finally
            {
                popup.Close();
            }
        }

        private async Task<ICoreDataObject> LoadCoreDataObjectAsync(ObjectType objectType, GUID guid)
        {
            // A null type or id, or any repository exception, gives null. For company assignment
            // this means the address is created without a company.
            if (objectType == null || guid == null)
            {
                return null;
            }

            try
            {
                return await _dataObjectRepository.GetAsync(
                    objectType,
                    guid);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Holds one creation request: a private copy of the card fields that CorrectFields edits
        /// in place, the card's two image files, and the caller's optional command id and parameter
        /// configurator.
        /// </summary>
        private class BusinessCardCreationEntry
        {
            public Dictionary<FieldName, object> Fields { get; }
            public bool IsCompany { get; }
            public ICrossPlatformFile ProfileImageFile { get; }
            public ICrossPlatformFile BusinessCardImageFile { get; }
            public string CustomNewCommandId { get; }
            public Action<DataObjectInitializationParametersBuilder> InitializationParametersConfigurator { get; }

            public BusinessCardCreationEntry(BusinessCardDataObject businessCardDataObject, string customNewCommandId,
                Action<DataObjectInitializationParametersBuilder> initializationParametersConfigurator)
            {
                Fields = new Dictionary<FieldName, object>(businessCardDataObject.Fields);
                // A card counts as a company only when it has a company name but neither a
                // christian name nor a name. Fields is assigned first because IsEmptyField reads
                // it.
                IsCompany = !IsEmptyField(FieldNames.Address.CompanyName)
                            && IsEmptyField(FieldNames.Address.ChristianName)
                            && IsEmptyField(FieldNames.Address.Name);
                ProfileImageFile = businessCardDataObject.ProfileImageFile;
                BusinessCardImageFile = businessCardDataObject.BusinessCardImageFile;
                InitializationParametersConfigurator = initializationParametersConfigurator;
                CustomNewCommandId = customNewCommandId;
            }

            private bool IsEmptyField(FieldName fieldName)
            {
                // A missing key, null, or empty string counts as empty. Any non-string value, even
                // a default number, counts as filled.
                return !Fields.TryGetValue(fieldName, out var tmpValue) || tmpValue == null || tmpValue is string str && string.IsNullOrEmpty(str);
            }
        }

        /// <summary>
        /// Returns null when there is no file, so the builders receive no stream provider for a
        /// card without that image.
        /// </summary>
        private IStreamProvider CreateStreamProvider(ICrossPlatformFile businessCardImage)
        {
            return businessCardImage != null ? new GenericFileStreamProvider(businessCardImage) : null;
        }
    }
}

/*
 * Turns a parsed vCard into an address-creation flow and attaches the card's images to records.
 * CreateContact decides from the name fields whether the card describes a company, checks each
 * value against the Address type's field definitions, and moves any rejected values into NOTES2.
 * It then builds a linked or plain vCard address command and opens its form only if that command
 * can execute. When a person card names a company, a company-assignment search opens first, and
 * its close handler either uses the chosen company as parent, creates a new company seeded with
 * the card's physical address, or falls back to the plain form. CreateLinkedBusinessCardDocument
 * saves a Document record holding the card image, and AddProfileImageToAddress sets an address's
 * image stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Widget.SearchField;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public class CreateAddressFromVCardHelper : ICreateAddressFromVCardHelper
    {
        private static readonly ILogger s_Logger = LogManager.Get<CreateAddressFromVCardHelper>();

        /// <summary>
        /// Address parts copied from the contact's initial values into a newly created company
        /// record; the string literals are converted to FieldName by the collection initializer.
        /// </summary>
        private static readonly List<FieldName> PhysicalAddressFieldNames
            = new List<FieldName>
                  {"POBOXZIP1", "STREET1", "TOWN1", "GWSTATE1", "ZIP1", "COUNTRY1"};

        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly INavigationHelper _navigationHelper;
        private readonly INavigationService _navigationService;
        private readonly IStorageItemRepository _storageItemRepository;

        /// <summary>
        /// Resolved from the repository on every access, so CorrectValues looks it up once per
        /// vCard field rather than caching it.
        /// </summary>
        private ObjectTypeDefinition AddressObjectTypeDefinition =>
            _objectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeNames.Address);

        public CreateAddressFromVCardHelper(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                            ICoreDataObjectFactory coreDataObjectFactory,
                                            IDataObjectRepository dataObjectRepository,
                                            ICommandHandlerFactory commandHandlerFactory,
                                            INavigationService navigationService,
                                            IDataObjectInitializerFactory dataObjectInitializerFactory,
                                            INavigationHelper navigationHelper,
                                            IStorageItemRepository storageItemRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _navigationService = navigationService;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _navigationHelper = navigationHelper;
            _storageItemRepository = storageItemRepository;
        }

        /// <summary>
        /// Order matters: values are corrected before the command is built, so the command sees
        /// only accepted values. If the command is not executable, nothing opens and the method
        /// returns silently.
        /// </summary>
        public void CreateContact(VCard parsedVCard, LinkTarget linkTarget)
        {
            // A card counts as a company only when it has neither a CHRISTIANNAME nor a NAME key;
            // a card with either one is treated as a person.
            var isCompany = !(parsedVCard.Fields.ContainsKey("CHRISTIANNAME") || parsedVCard.Fields.ContainsKey("NAME"));

            CorrectValues(parsedVCard.Fields, isCompany);

            var vCardAddressCommand = CalculateAddressCommand(linkTarget, parsedVCard, isCompany);

            if (!IsVisible(vCardAddressCommand.Definition, vCardAddressCommand.Parameters))
            {
                return;
            }

            var companyName = GetCompanyName(parsedVCard);

            // A person card with a company name goes through company assignment first; company
            // cards and person cards without a company name go straight to the creation form.
            if (!string.IsNullOrEmpty(companyName) && !isCompany)
            {
                OpenCompanyAssignmentSearch(vCardAddressCommand, companyName);
            }
            else
            {
                OpenAddressCreationForm(vCardAddressCommand);
            }
        }

        /// <summary>
        /// Returns an empty string when COMPNAME is absent or its value is not a string, so callers
        /// only need an empty check.
        /// </summary>
        private string GetCompanyName(VCard parsedVCard)
        {
            return parsedVCard.Fields.TryGetValue("COMPNAME", out var companyName)
                ? (companyName as string) ?? string.Empty
                : string.Empty;
        }

        /// <summary>
        /// Modifies the dictionary in place. Fields that an organisation may not edit are dropped
        /// for company cards, and fields with a possible-value cardinality are matched against
        /// their allowed values. Every dropped value is kept as a "DisplayName: value" line in
        /// NOTES2 so no data from the card is lost.
        /// </summary>
        public void CorrectValues(Dictionary<FieldName, object> parsedVCard, bool isCompany)
        {
            var removedValues = new List<string>();

            // Iterates over a copy of the keys because entries are removed or replaced inside the
            // loop, which would invalidate an enumeration of the live key collection.
            foreach (var fieldName in parsedVCard.Keys.ToList())
            {
                var fieldDefinition = AddressObjectTypeDefinition.Fields[fieldName];

                if (isCompany && !IsEditableForOrganization(fieldDefinition))
                {
                    RemoveValueFromParsed(removedValues, fieldDefinition, parsedVCard, fieldName);
                }
                else if (fieldDefinition.PossibleValueCardinality != null)
                {
                    HandleSuggestedFieldValue(parsedVCard, fieldDefinition, removedValues, fieldName);
                }
            }

            // Example: if NOTES2 already holds "Hi" and two values were dropped, it becomes "Hi",
            // a newline, then the two "Name: value" lines joined by newlines. Without an existing
            // NOTES2, only the joined lines are stored.
            if (removedValues.Any())
            {
                parsedVCard["NOTES2"] = parsedVCard.ContainsKey("NOTES2")
                    ? parsedVCard["NOTES2"] + Environment.NewLine
                    : string.Empty;
                parsedVCard["NOTES2"] += string.Join(Environment.NewLine, removedValues);
            }
        }

        /// <summary>
        /// A field with no definition or no address-field relation counts as editable, so only
        /// fields explicitly marked not editable for organisations are removed.
        /// </summary>
        private static bool IsEditableForOrganization(FieldDefinition fieldDefinition) =>
            fieldDefinition?.AddressFieldRelation == null ||
            fieldDefinition.AddressFieldRelation.EditableForOrganisations;

        /// <summary>
        /// Keeps, rewrites or drops a single value. A null or empty list of possible values drops
        /// it. Otherwise the first match by database value wins, then the first match by display
        /// value, and a match replaces the card value with its database value. An unmatched value
        /// stays unchanged only if the field allows custom values.
        /// </summary>
        private static void HandleSuggestedFieldValue(Dictionary<FieldName, object> parsedVCard,
                                                      FieldDefinition fieldDefinition, List<string> removedValues,
                                                      string fieldName)
        {
            // A null PossibleValues turns the expression into null, which the ?? maps to true, so
            // it is dropped exactly like an empty list.
            if (!fieldDefinition.PossibleValues?.Any() ?? true)
            {
                RemoveValueFromParsed(removedValues, fieldDefinition, parsedVCard, fieldName);
                return;
            }

            var matchingValue =
                fieldDefinition.PossibleValues.FirstOrDefault(pv => pv.GetDatabaseValue<object>().Equals(parsedVCard[fieldName]))
                ?? fieldDefinition.PossibleValues.FirstOrDefault(pv => pv.GetDisplayValue<object>().Equals(parsedVCard[fieldName]));

            if (matchingValue == null)
            {
                if (!fieldDefinition.CustomValueAllowed)
                {
                    RemoveValueFromParsed(removedValues, fieldDefinition, parsedVCard, fieldName);
                    return;
                }
            }
            else
            {
                parsedVCard[fieldName] = matchingValue.GetDatabaseValue<object>();
            }
        }

        /// <summary>
        /// The note line is built before the removal because it reads the value that Remove
        /// discards.
        /// </summary>
        private static void RemoveValueFromParsed(List<string> removedValues, FieldDefinition fieldDefinition,
                                                  Dictionary<FieldName, object> parsedVCard, string fieldName)
        {
            removedValues.Add($"{fieldDefinition.DisplayName}: {parsedVCard[fieldName]}");
            parsedVCard.Remove(fieldName);
        }

        /// <summary>
        /// A link target leads to the linked command, which also receives this helper; otherwise a
        /// plain command is built from the card alone.
        /// </summary>
        private IVCardAddressCommand CalculateAddressCommand(LinkTarget linkTarget, VCard parsedVCard, bool isCompany)
        {
            if (linkTarget != null)
            {
                return new LinkedVCardAddressCommand(_coreDataObjectFactory,
                                                     parsedVCard,
                                                     isCompany,
                                                     linkTarget,
                                                     this,
                                                     _objectTypeDefinitionRepository);
            }

            return new VCardAddressCommand(parsedVCard,
                                           isCompany,
                                           _objectTypeDefinitionRepository);
        }

        /// <summary>
        /// The search form is pre-filled with the card's company name, and the closed handler
        /// carries the same command forward so the contact can be created after the modal decision.
        /// </summary>
        private void OpenCompanyAssignmentSearch(IVCardAddressCommand vCardAddressCommand, string companyName)
        {
            var formParameter = new SearchFormParameter(companyName);

            _navigationService.Navigate(null, new IntentProperty("dorvalin.internal.OpenCompanyAssignmentSearch"),
                                        new NavigationOptions().WithFormParameters(formParameters =>
                                                                                       formParameters.WithEventHandler(
                                                                                                          FormEvent
                                                                                                              .ModalFormClosed,
                                                                                                          (form, result) =>
                                                                                                              OnCompanyAssignmentFormClosed
                                                                                                                  (result,
                                                                                                                   vCardAddressCommand))
                                                                                                      .WithCustomParameter(formParameter)));
        }

        /// <summary>
        /// A null result ends the flow with no form opened. Any other non-selection result that is
        /// not a new-company request, such as a cancel, still opens the contact form without a
        /// parent company.
        /// </summary>
        private async Task OnCompanyAssignmentFormClosed(ModalFormResult result,
                                                         IVCardAddressCommand vCardAddressCommand)
        {
            if (result == null)
            {
                return;
            }

            // The selection check runs before the new-company check, so a positive
            // DataObjectModalFormResult carrying an object always wins.
            if (CompanyWasSelected(result, out var company))
            {
                // The selected object is replaced by a freshly loaded copy when possible, so the
                // contact is parented to current data.
                company = await ReloadCompanyCoreDataObject(company);
                NavigateToContactPersonCreation(company, vCardAddressCommand);
            }
            else
            {
                if (NewCompanyCreationRequested(result))
                {
                    CreateNewCompanyRecord(result, vCardAddressCommand);
                }
                else
                {
                    OpenAddressCreationForm(vCardAddressCommand);
                }
            }
        }

        /// <summary>
        /// The parent must be set on the command before its form opens, because the handler reads
        /// the command's definition and parameters at creation.
        /// </summary>
        private void NavigateToContactPersonCreation(ICoreDataObject companyCoreDataObject,
                                                     IVCardAddressCommand vCardAddressCommand)
        {
            vCardAddressCommand.SetParentCompanyCoreDataObject(companyCoreDataObject);

            OpenAddressCreationForm(vCardAddressCommand);
        }

        private void OpenAddressCreationForm(IVCardAddressCommand vCardAddressCommand)
        {
            // The execution task is not awaited; the form opens asynchronously and this method
            // returns at once.
            _commandHandlerFactory
                .Create(vCardAddressCommand.Definition, EmptyCommandExecutionContext.Default,
                        vCardAddressCommand.Parameters).ExecuteAsync();
        }

        /// <summary>
        /// Seeds the new company with only the physical address fields from the contact command
        /// plus the company name entered in the assignment dialog. Once its edit form closes, the
        /// contact flow continues from OnAfterNewCompanyCreated.
        /// </summary>
        private void CreateNewCompanyRecord(ModalFormResult result,
                                            IVCardAddressCommand vCardAddressCommand)
        {
            var commandParameters = new NewCommandParameters
            {
                InitialFieldValues   = GetPhysicalAddressFields(vCardAddressCommand.Parameters),
            };

            // COMPNAME is not in PhysicalAddressFieldNames, so this Add cannot collide with a
            // copied key.
            commandParameters.InitialFieldValues.Add("COMPNAME", GetCompanyName(result));

            commandParameters.OnAfterEditFormClosed.Register(
                async eventArgs => { OnAfterNewCompanyCreated(eventArgs.ModalFormResult, vCardAddressCommand); });

            // Started fire-and-forget; the contact flow resumes only through the registered
            // OnAfterEditFormClosed callback.
            _commandHandlerFactory
                .ExecuteOnceAsync("smartdesign.address.new_company",
                                  EmptyCommandExecutionContext.Default, commandParameters)
                .Forget();
        }

        /// <summary>
        /// If the company edit form returns a positive result with an object, that company becomes
        /// the parent; otherwise the contact form opens without one.
        /// </summary>
        private void OnAfterNewCompanyCreated(ModalFormResult result, IVCardAddressCommand vCardAddressCommand)
        {
            if (CompanyWasSelected(result, out var company))
            {
                NavigateToContactPersonCreation(company, vCardAddressCommand);
            }
            else
            {
                OpenAddressCreationForm(vCardAddressCommand);
            }
        }

        private bool IsVisible(CommandDefinition commandDefinition, CommandParameters commandParameters)
        {
            return GetCommandExecutability(commandDefinition, commandParameters) == CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// A temporary handler is created only to ask CanExecute. A null handler counts as
        /// NotExecutable, and the finally block unloads the handler even if CanExecute throws.
        /// </summary>
        private CommandCanExecuteState GetCommandExecutability(CommandDefinition commandDefinition,
                                                               CommandParameters commandParameters)
        {
            var handler = _commandHandlerFactory
                .Create(commandDefinition, EmptyCommandExecutionContext.Default, commandParameters);

            try
            {
                return handler?.CanExecute() ?? CommandCanExecuteState.NotExecutable;
            }
            finally
            {
                handler?.Unload();
            }
        }

        /// <summary>
        /// Falls back to the object passed in when the Address type cannot be resolved or the
        /// repository load throws for any reason, so this method never fails the assignment flow.
        /// </summary>
        private async Task<ICoreDataObject> ReloadCompanyCoreDataObject(ICoreDataObject selectedCompanyCoreDataObject)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var companyObjectType))
            {
                return selectedCompanyCoreDataObject;
            }

            try
            {
                return await _dataObjectRepository.GetAsync(companyObjectType,
                                                            selectedCompanyCoreDataObject.GGUID);
            }
            catch (Exception)
            {
                return selectedCompanyCoreDataObject;
            }
        }

        /// <summary>
        /// Only a DataObjectModalFormResult whose type is Positive and whose DataObject is not null
        /// counts; company stays null in every other case.
        /// </summary>
        private static bool CompanyWasSelected(ModalFormResult result, out ICoreDataObject company)
        {
            company = null;

            if (!(result is DataObjectModalFormResult modalFormResult))
            {
                return false;
            }

            var wasSelected = result.Type == ModalFormResultType.Positive && modalFormResult.DataObject != null;

            if (wasSelected)
            {
                company = modalFormResult.DataObject;
            }

            return wasSelected;
        }

        /// <summary>
        /// Any result that is not a company-assignment result yields an empty name.
        /// </summary>
        private static string GetCompanyName(ModalFormResult result)
        {
            return !(result is VCardCompanyAssignmentModalFormResult modalFormResult)
                       ? string.Empty
                       : modalFormResult.CompanyName;
        }

        /// <summary>
        /// Parameters that are not NewCommandParameters yield an empty dictionary. Example: initial
        /// values STREET1, TOWN1 and EMAIL give a dictionary holding only STREET1 and TOWN1.
        /// </summary>
        private static Dictionary<FieldName, object> GetPhysicalAddressFields(CommandParameters parameters)
        {
            return !(parameters is NewCommandParameters commandParameters)
                       ? new Dictionary<FieldName, object>()
                       : commandParameters.InitialFieldValues.Where(entry => PhysicalAddressFieldNames
                                                                                 .Contains(entry.Key))
                                          .ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// Requires a positive result of the company-assignment type; a null result gives false
        /// through the null-conditional.
        /// </summary>
        private static bool NewCompanyCreationRequested(ModalFormResult result)
        {
            return result?.Type == ModalFormResultType.Positive &&
                   result is VCardCompanyAssignmentModalFormResult;
        }

        /// <summary>
        /// Does nothing without an image or when the Document type cannot be created; otherwise the
        /// record is built fully, including links, before it is saved.
        /// </summary>
        public async Task CreateLinkedBusinessCardDocument(GUID addressGuid, AddressImage businessCardImage)
        {
            if (businessCardImage == null || !CanCreateDocument())
            {
                return;
            }

            var documentRecordCoreDataObject = await SetupDocumentRecord(addressGuid, businessCardImage);
            await SaveCoreDataObject(documentRecordCoreDataObject);
        }

        private bool CanCreateDocument()
        {
            //canCreate property from model definitions
            return GetObjectTypeDefinition(ObjectTypeNames.Document)?.CanCreate ?? false;
        }

        /// <summary>
        /// Turns a missing definition into null so CanCreateDocument can treat it as not creatable
        /// instead of throwing.
        /// </summary>
        private ObjectTypeDefinition GetObjectTypeDefinition(ObjectTypeName objectTypeName)
        {
            try
            {
                return _objectTypeDefinitionRepository.ResolveByObjectTypeName(objectTypeName);
            }
            catch (DefinitionNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates an unsaved Document record for editing and runs the type's initializers first.
        /// Keyword and file type are written after initialization, so they override any values the
        /// initializers set. The wrapped SavingDataObject is cast back to attach the image content
        /// as a base64 stream.
        /// </summary>
        private async Task<ICoreDataObject> SetupDocumentRecord(GUID addressGuid, AddressImage businessCardImage)
        {
            var documentRecord = new DataObject(ObjectTypeNames.Document);
            var documentCoreDataObject = _coreDataObjectFactory.CreateCoreDataObjectForEditing(new SavingDataObject(documentRecord), null);
            var documentWrappedRecord = (SavingDataObject)documentCoreDataObject.WrappedDataObject;

            var initialDataSetter = _dataObjectInitializerFactory.CreateInitializers(documentCoreDataObject.ObjectType,
                                                                                     null);
            await initialDataSetter.InitializeDataObjectAsync(documentCoreDataObject);

            documentCoreDataObject[FieldNames.Keyword]
                .SetValue(Strings.BusinessCardDocumentDefaultName);

            string fileType = ExtractTheFileType(businessCardImage);

            documentCoreDataObject[FieldNames.Document.FileType].SetValue(fileType);

            documentWrappedRecord.StreamProvider =
                new Base64StreamProvider(businessCardImage.Content, businessCardImage.MimeType);

            // Without an address GUID the document is saved unlinked.
            if (addressGuid != null)
            {
                LinkToAddress(documentCoreDataObject, addressGuid);
                await PrimaryLinkToAddressAsync(documentCoreDataObject, addressGuid);
            }

            return documentCoreDataObject;
        }

        /// <summary>
        /// Takes the MIME subtype after the last slash and uppercases it: "image/png" gives "PNG",
        /// and "image/jpeg" gives "JPEG", which is then shortened to "JPG". A value without a slash
        /// gives the whole string uppercased, since LastIndexOf returns -1.
        /// </summary>
        private static string ExtractTheFileType(AddressImage businessCardImage)
        {
            string fileType = businessCardImage.MimeType
                                               .Substring(businessCardImage.MimeType.LastIndexOf('/') + 1)
                                               .ToUpperInvariant();
            if (fileType == "JPEG")
            {
                fileType = "JPG";
            }

            return fileType;
        }

        /// <summary>
        /// Adds a general link to the address record; if the Address definition cannot be resolved,
        /// no link is added and no error is raised.
        /// </summary>
        private void LinkToAddress(ICoreDataObject documentCoreDataObject, GUID guidOfAddressRecord)
        {
            ObjectType addressType;
            try
            {
                addressType = _objectTypeDefinitionRepository
                              .ResolveByObjectTypeName(ObjectTypeNames.Address)
                              .ObjectType;
            }
            catch (DefinitionNotFoundException)
            {
                return;
            }

            documentCoreDataObject.Links.AddLink(addressType, guidOfAddressRecord,
                                                 documentCoreDataObject.Links.GeneralLinkDefinition);
        }

        /// <summary>
        /// Sets the address as primary-link parent only when the Document definition lists Address
        /// among its primary-link parent types. The parents are changed on a mutable copy and
        /// written back. A rejected change is swallowed, leaving the document with only its general
        /// link.
        /// </summary>
        private async Task PrimaryLinkToAddressAsync(ICoreDataObject documentCoreDataObject, GUID addressGuid)
        {
            if (documentCoreDataObject.ObjectTypeDefinition?.PrimaryLinkParenTypeNames?.Contains(
                    ObjectTypeNames.Address) == true)
            {
                var parents = await documentCoreDataObject.PrimaryLinks.GetParentsAsync();
                var mutableParents = parents.AsMutable();
                try
                {
                    await mutableParents.ChangeParentAsync(ObjectTypeNames.Address, addressGuid,
                                                           string.Empty);
                    await documentCoreDataObject.PrimaryLinks.SetParentsAsync(mutableParents);
                }
                catch (InvalidPrimaryLinkParentModificationException)
                {
                }
            }
        }

        /// <summary>
        /// Shows a progress dialog while saving. Interrupted or failed saves are logged as warnings
        /// and not rethrown, while other exceptions propagate. The dialog is closed in every case,
        /// and a null dialog is tolerated.
        /// </summary>
        private async Task SaveCoreDataObject(ICoreDataObject coreDataObject)
        {
            var loadingIndicatorPopup =
                _navigationHelper.ShowProgressDialog(Strings.UploadingBusinessCard, false);
            try
            {
                await _dataObjectRepository.UpdateAsync(coreDataObject, false);
            }
            catch (Exception ex) when (ex is SaveInterruptedException || ex is SaveFailedException)
            {
                s_Logger.Warn("Failed to upload the linked business card picture", ex);
            }
            finally
            {
                loadingIndicatorPopup?.Close();
            }
        }

        /// <summary>
        /// Does nothing if either argument is null. A Uri-type image is read through the storage
        /// repository from its URI, and any other type is treated as base64 content with its MIME
        /// type.
        /// </summary>
        public void AddProfileImageToAddress(SavingDataObject address, AddressImage image)
        {
            if (address == null || image == null)
            {
                return;
            }

            if (image.Type == VCardImageType.Uri)
            {
                // new Uri throws UriFormatException if the content is not a valid URI.
                address.StreamProvider = new UriStreamProvider(_storageItemRepository, new Uri(image.Content));
            }
            else
            {
                address.StreamProvider = new Base64StreamProvider(image.Content, image.MimeType);
            }
        }
    }
}

/*
 * Fills in default values for a newly created ticket data object. SetDefaultValuesAsync first
 * applies defaults from the session's ticket settings: team, employee, ticket type, priority,
 * status, start and end date, and an auto number. If the ticket has a direct ancestor, it then
 * copies fields from it according to the ancestor's type: address, phone call, e-mail, project or
 * product usage. Most of these paths return an address, and that address plus any parent project
 * decide which primary link the ticket gets. Every field write goes through helpers that do
 * nothing unless the field's right is Full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
	public sealed class GwTaskTicketObjectInitializer : ObjectTypeInitializerBase
	{
		#region private properties, constants and fields
		/// <summary>
		/// Shared logger for the failures this class catches and continues past: auto number
		/// generation, primary organization loading, support project loading and support project
		/// creation.
		/// </summary>
		private static readonly ILogger Logger = LogManager.Get<GwTaskTicketObjectInitializer>();

		/// <summary>
		/// Compared with TakeoverRequestFromEmailMode: 0 copies the e-mail subject into Problem and
		/// 1 copies the body, so any other value fills Problem from neither.
		/// </summary>
		private const int USE_SUBJECT_AS_REQUEST = 0;
		private const int USE_BODY_AS_REQUEST = 1;

		/// <summary>
		/// Values of TakeoverNotesEmail: 1 copies the e-mail body into Notes2 and 2 copies it into
		/// InternalNotes; any other value copies no body notes.
		/// </summary>
		private const int TAKE_OVER_NOTES_EMAIL_TO_EXTERNAL = 1;
		private const int TAKE_OVER_NOTES_EMAIL_TO_INTERNAL = 2;

		/// <summary>
		/// Values of TakeoverNotesPhonecall, with the same 1 and 2 meaning, applied to the phone
		/// call's Notes2 field.
		/// </summary>
		private const int TAKE_OVER_NOTES_PHONE_CALL_TO_EXTERNAL = 1;
		private const int TAKE_OVER_NOTES_PHONE_CALL_TO_INTERNAL = 2;

		/// <summary>
		/// Collaborators are stored without null checks, so a missing one only fails when a path
		/// that uses it runs.
		/// </summary>
		private readonly IBackend _backend;
		private readonly ISession _session;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDialogManager _dialogManager;
		#endregion

		#region constructors

		public GwTaskTicketObjectInitializer(IBackend backend,
		                                     ISession session,
		                                     IDateTimeInfoProvider dateTimeInfoProvider,
		                                     IDataObjectRepository dataObjectRepository,
		                                     ISpecialHierarchyProvider specialHierarchyProvider,
		                                     IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
		                                     ICoreDataObjectFactory coreDataObjectFactory,
		                                     IDialogManager dialogManager)
		{
			_backend = backend;
			_session = session;
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_dataObjectRepository = dataObjectRepository;
			_specialHierarchyProvider = specialHierarchyProvider;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_coreDataObjectFactory = coreDataObjectFactory;
			_dialogManager = dialogManager;
		}

		#endregion

		#region overrides

		/// <summary>
		/// Common defaults always come first, even when there is no parent. Parent-specific steps
		/// must run before InitializePrimaryLinksAsync because they supply the address that decides
		/// the link.
		/// </summary>
		protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			await InitializeCommonFieldsAsync(coreDataObject);

			// A ticket without ancestors keeps only the common defaults and gets no primary link.
			if (!ancestorCoreDataObjectCollection.HasAncestors)
			{
				return;
			}

			var directAncestor = ancestorCoreDataObjectCollection.DirectAncestor;
			ICoreDataObject parentAddressCoreDataObject = null;
			ICoreDataObject parentProjectCoreDataObject = null;

			// An address parent is its own source for customer and submitter, and it also becomes
			// the address used for the primary link.
			if (ObjectTypeNames.Address == directAncestor.ObjectTypeName)
			{
				await InitializeFieldsFromAddressAsync(coreDataObject, directAncestor);
				parentAddressCoreDataObject = directAncestor;
			}
			else if (ObjectTypeNames.PhoneCall == directAncestor.ObjectTypeName)
			{
				// Phone call, e-mail and project paths look up an address ancestor in the project
				// management hierarchy, so the returned address may be null.
				parentAddressCoreDataObject = await InitializeFieldsFromPhoneCallAsync(coreDataObject, directAncestor, ancestorCoreDataObjectCollection);
			}
			else if (ObjectTypeNames.EMail == directAncestor.ObjectTypeName)
			{
				parentAddressCoreDataObject = await InitializeFieldFromEmailAsync(coreDataObject, directAncestor, ancestorCoreDataObjectCollection);
			}
			else if (ObjectTypeNames.Project == directAncestor.ObjectTypeName)
			{
				parentAddressCoreDataObject = await InitializeFieldFromProjectAsync(coreDataObject, directAncestor, ancestorCoreDataObjectCollection);
				// Setting the project makes InitializePrimaryLinksAsync link to this project,
				// whether or not an address was found.
				parentProjectCoreDataObject = directAncestor;
			}
			else if (ObjectTypeNames.ProductUsage == directAncestor.ObjectTypeName)
			{
				// A product usage parent yields the customer linked to the usage, which may be
				// null. An ancestor of any other type leaves both variables null, so no primary
				// link is set.
				parentAddressCoreDataObject = await InitializeFieldFromProductUsageAsync(coreDataObject, directAncestor);
			}

			// Example: a phone call parent with a linked address and no project leads to the
			// support project path for that address.
			await InitializePrimaryLinksAsync(coreDataObject, parentAddressCoreDataObject, parentProjectCoreDataObject);
		}

		#endregion

		#region common fields

		/// <summary>
		/// Each synchronous setter skips fields without Full right. The auto number is the only
		/// awaited step, and its backend failures are only logged.
		/// </summary>
		private async Task InitializeCommonFieldsAsync(ICoreDataObject coreDataObject)
		{
			InitializeUserGroup(coreDataObject);
			InitializeTicketType(coreDataObject);
			InitializePriority(coreDataObject);
			InitializeStatus(coreDataObject);
			InitializeStartDate(coreDataObject);
			InitializeEndDate(coreDataObject);
			await InitializeAutoNumberFieldAsync(coreDataObject);
		}

		private void InitializeUserGroup(ICoreDataObject coreDataObject)
		{
			// The default team is looked up by the owner's display name. A missing or empty entry
			// leaves both team and employee untouched, so they are only ever set together.
			if (!_session.Settings.Ticket.DefaultTeams.TryGetValue(_session.Owner.DisplayName, out string defaultTeam) ||
			    string.IsNullOrEmpty(defaultTeam))
			{
				return;
			}

			// Both values are given in the database language and must match a possible value of
			// the field; a value with no match is ignored.
			SetSuggestedValueToDatabaseLanguageValue(coreDataObject[FieldNames.Task.Team], defaultTeam);
			SetSuggestedValueToDatabaseLanguageValue(coreDataObject[FieldNames.Task.Employee], _session.Owner.DisplayName);
		}

		private void InitializeTicketType(ICoreDataObject coreDataObject)
		{
			SetSuggestedValueToDatabaseLanguageValue(coreDataObject[FieldNames.Task.TicketType], _session.Settings.Ticket.DefaultTicketType);
		}

		private void InitializePriority(ICoreDataObject coreDataObject)
		{
			SetSuggestedValueToDatabaseLanguageValue(coreDataObject[FieldNames.Task.Priority], _session.Settings.Ticket.StandardPriority);
		}

		private void InitializeStatus(ICoreDataObject coreDataObject)
		{
			SetSuggestedValueToDatabaseLanguageValue(coreDataObject[FieldNames.GwsStatus], _session.Settings.Ticket.StatusForNewTickets);
		}

		private void InitializeStartDate(ICoreDataObject coreDataObject)
		{
			// Start and end date each read Now separately, so a new ticket starts with an
			// effectively zero-length time span.
			coreDataObject[FieldNames.StartDt].CheckRightAndSetValue(_dateTimeInfoProvider.Now);
		}

		private void InitializeEndDate(ICoreDataObject coreDataObject)
		{
			coreDataObject[FieldNames.EndDt].CheckRightAndSetValue(_dateTimeInfoProvider.Now);
		}

		/// <summary>
		/// Generation is only requested when the field has Full right. A null result leaves the
		/// field as it is. A BackendException is logged and swallowed so ticket creation goes on;
		/// other exceptions propagate.
		/// </summary>
		private async Task InitializeAutoNumberFieldAsync(ICoreDataObject coreDataObject)
		{
			try
			{
				var autoNumberField = coreDataObject[FieldNames.Task.AutoNumber];

				if (autoNumberField.Right < FieldRight.Full)
				{
					return;
				}

				var autoNumber = await _backend.GenerateAutoNumber(coreDataObject.ObjectType.Name, FieldNames.Task.AutoNumber);

				if (autoNumber != null)
				{
					// Without addToSuggestionsIfMissing, a number that is not among a suggestion
					// list's database values is dropped.
					SetStringValue(autoNumberField, autoNumber.Value);
				}
			}
			catch (BackendException e)
			{
				Logger.Error("Failed to generate autonumber when creating new ticket", e);
			}
		}

		/// <summary>
		/// Passes true so the origin text is written even when the field's suggestion list has no
		/// matching database value.
		/// </summary>
		private void InitializeTicketOrigin(ICoreDataObject coreDataObject, string ticketOriginInClientLanguage)
		{
			SetStringValue(coreDataObject[FieldNames.Task.Origin], ticketOriginInClientLanguage, true);
		}

		#endregion

		#region primary links

		/// <summary>
		/// Decision rules: with no address and no project there is no link; with only an address,
		/// the support project path runs; whenever a project is present, it is the link target.
		/// </summary>
		private async Task InitializePrimaryLinksAsync(ICoreDataObject ticketCoreDataObject,
		                                               ICoreDataObject parentAddressCoreDataObject,
		                                               ICoreDataObject parentProjectCoreDataObject)
		{
			if (parentAddressCoreDataObject == null && parentProjectCoreDataObject == null)
			{
				return;
			}

			if (parentAddressCoreDataObject != null && parentProjectCoreDataObject == null)
			{
				await LinkSupportProjectAsync(ticketCoreDataObject, parentAddressCoreDataObject);
			}
			else
			{
				// Reaching this branch means the project is non-null, because the case where both
				// are null and the address-only case were handled above.
				await SetPrimaryLinkAsync(ticketCoreDataObject, ObjectTypeNames.Project, parentProjectCoreDataObject.GGUID);
			}
		}

		#endregion

		#region fields from hierarchical parents

		private async Task InitializeFieldsFromAddressAsync(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
		{
			// Address parents get the phone-call origin text, as project and product usage parents
			// do; only e-mail parents get the e-mail text.
			InitializeTicketOrigin(coreDataObject, Strings.TicketOriginPhoneCall);
			await TransferCustomerSubmitterFromAddressAsync(coreDataObject, ancestorCoreDataObject);
		}

		private async Task TransferCustomerSubmitterFromAddressAsync(ICoreDataObject ticketCoreDataObject,
		                                                             ICoreDataObject addressCoreDataObject)
		{
			// A single contact becomes both customer and submitter. A contact person becomes
			// submitter, and the customer is either the contact itself or its primary
			// organization, depending on the setting. A company becomes customer only. Other
			// address types set nothing.
			var addressType = AddressUtil.GetAddressType(addressCoreDataObject);

			switch (addressType)
			{
				case AddressUtil.AddressType.SingleContact:
				{
					await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.CustomerLink], addressCoreDataObject);
					await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.SubmitterLink], addressCoreDataObject);
					break;
				}
				case AddressUtil.AddressType.ContactPerson:
				{
					ICoreDataObject parentOrganizationCoreDataObject;

					if (_session.Settings.Ticket.AllowServiceAgreementsForContactPersons)
					{
						parentOrganizationCoreDataObject = addressCoreDataObject;
					}
					else
					{
						// If the primary organization cannot be resolved, only the submitter is
						// set for the contact person.
						parentOrganizationCoreDataObject = await GetPrimaryOrganizationAsync(addressCoreDataObject);
					}

					if (parentOrganizationCoreDataObject != null)
					{
						await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.CustomerLink], parentOrganizationCoreDataObject);
					}

					await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.SubmitterLink], addressCoreDataObject);
					break;
				}
				case AddressUtil.AddressType.Company:
				{
					await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.CustomerLink], addressCoreDataObject);
					break;
				}
			}
		}

		/// <summary>
		/// Without a Project type definition nothing is linked. Otherwise it finds the company's
		/// support project, may create one, and falls back to linking the company address itself.
		/// </summary>
		private async Task LinkSupportProjectAsync(ICoreDataObject ticketCoreDataObject, ICoreDataObject addressCoreDataObject)
		{
			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Project, out var supportProjectObjectTypeDefinition))
			{
				return;
			}

			// For a contact person this is its primary organisation; otherwise it is the address's
			// own GGUID.
			var companyGuid = GetCompanyGuid(addressCoreDataObject);
			GUID projectGuid;

			try
			{
				projectGuid = await GetSupportProjectGuidAsync(supportProjectObjectTypeDefinition, companyGuid);
			}
			catch (Exception e)
			{
				// A lookup failure shows an error dialog, logs the error and leaves the ticket
				// without a primary link, with no fallback to the address.
				await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.TicketLoadingSupportProjectFailedMessage);
				Logger.Error("Failed loading support project for address", e);

				return;
			}

			// A null GUID means no matching project was found or the configured project type did
			// not resolve. Creation is only tried when the type allows it.
			if (projectGuid == null && supportProjectObjectTypeDefinition.CanCreate)
			{
				string companyName = addressCoreDataObject[FieldNames.Address.CompanyName].GetValue<string>();

				projectGuid = await CreateNewSupportProjectAsync(supportProjectObjectTypeDefinition.ObjectType, companyName, companyGuid);
			}

			// Creation is skipped, or creation fails and returns null, so the ticket is linked to
			// the company address instead.
			if (projectGuid == null)
			{
				await SetPrimaryLinkAsync(ticketCoreDataObject, ObjectTypeNames.Address, companyGuid);
			}
			else
			{
				await SetPrimaryLinkAsync(ticketCoreDataObject, supportProjectObjectTypeDefinition.ObjectType, projectGuid);
			}
		}

		private GUID GetCompanyGuid(ICoreDataObject addressCoreDataObject)
		{
			GUID companyGuid;

			if (AddressUtil.GetAddressType(addressCoreDataObject) == AddressUtil.AddressType.ContactPerson)
			{
				companyGuid = addressCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<GUID>();
			}
			else
			{
				companyGuid = addressCoreDataObject.GGUID;
			}

			return companyGuid;
		}

		/// <summary>
		/// The keyword always comes from the subject and Communication comes from the sender field.
		/// Notes and Problem then depend on the takeover settings, and customer and submitter come
		/// from an address ancestor if one exists.
		/// </summary>
		private async Task<ICoreDataObject> InitializeFieldFromEmailAsync(ICoreDataObject coreDataObject,
		                                                                  ICoreDataObject ancestorCoreDataObject,
		                                                                  IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			InitializeTicketOrigin(coreDataObject, Strings.TicketOriginEmail);

			CopyFieldValue(coreDataObject[FieldNames.Keyword], ancestorCoreDataObject[FieldNames.EMail.Subject]);
			CopyFieldValue(coreDataObject[FieldNames.Task.Communication], ancestorCoreDataObject[FieldNames.EMail.XFrom]);

			TransferEmailText(coreDataObject, ancestorCoreDataObject);
			TransferEmailSubject(coreDataObject, ancestorCoreDataObject);

			var addressCoreDataObject = await GetPrimaryLinkedAddressAsync(ancestorCoreDataObjectCollection);

			if (addressCoreDataObject != null)
			{
				await TransferCustomerSubmitterFromAddressAsync(coreDataObject, addressCoreDataObject);
			}

			return addressCoreDataObject;
		}

		private void TransferEmailText(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
		{
			// Only one notes target receives the body, and settings other than 1 or 2 copy
			// nothing.
			switch (_session.Settings.Ticket.TakeoverNotesEmail)
			{
				case TAKE_OVER_NOTES_EMAIL_TO_EXTERNAL:
					CopyFieldValue(coreDataObject[FieldNames.Notes2], ancestorCoreDataObject[FieldNames.EMail.Body]);
					break;
				case TAKE_OVER_NOTES_EMAIL_TO_INTERNAL:
					CopyFieldValue(coreDataObject[FieldNames.Task.InternalNotes], ancestorCoreDataObject[FieldNames.EMail.Body]);
					break;
			}

			// Body and subject handling are split, but for any given mode at most one of them
			// writes Problem, so calling both never overwrites.
			if (_session.Settings.Ticket.TakeoverRequestFromEmailMode == USE_BODY_AS_REQUEST)
			{
				CopyFieldValue(coreDataObject[FieldNames.Task.Problem], ancestorCoreDataObject[FieldNames.EMail.Body]);
			}
		}

		private void TransferEmailSubject(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
		{
			if (_session.Settings.Ticket.TakeoverRequestFromEmailMode == USE_SUBJECT_AS_REQUEST)
			{
				CopyFieldValue(coreDataObject[FieldNames.Task.Problem], ancestorCoreDataObject[FieldNames.EMail.Subject]);
			}
		}

		/// <summary>
		/// The phone call keyword fills both Keyword and Problem. Notes follow
		/// TakeoverNotesPhonecall, and customer and submitter follow the address ancestor if one is
		/// found.
		/// </summary>
		private async Task<ICoreDataObject> InitializeFieldsFromPhoneCallAsync(ICoreDataObject coreDataObject,
		                                                                       ICoreDataObject ancestorCoreDataObject,
		                                                                       IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			InitializeTicketOrigin(coreDataObject, Strings.TicketOriginPhoneCall);

			CopyFieldValue(coreDataObject[FieldNames.Keyword], ancestorCoreDataObject[FieldNames.Keyword]);
			CopyFieldValue(coreDataObject[FieldNames.Task.Problem], ancestorCoreDataObject[FieldNames.Keyword]);
			TransferPhoneCallNotes(coreDataObject, ancestorCoreDataObject);

			var addressCoreDataObject = await GetPrimaryLinkedAddressAsync(ancestorCoreDataObjectCollection);

			if (addressCoreDataObject != null)
			{
				await TransferCustomerSubmitterFromAddressAsync(coreDataObject, addressCoreDataObject);
			}

			return addressCoreDataObject;
		}

		private void TransferPhoneCallNotes(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
		{
			switch (_session.Settings.Ticket.TakeoverNotesPhonecall)
			{
				case TAKE_OVER_NOTES_PHONE_CALL_TO_EXTERNAL:
					CopyFieldValue(coreDataObject[FieldNames.Notes2], ancestorCoreDataObject[FieldNames.Notes2]);
					break;
				case TAKE_OVER_NOTES_PHONE_CALL_TO_INTERNAL:
					CopyFieldValue(coreDataObject[FieldNames.Task.InternalNotes], ancestorCoreDataObject[FieldNames.Notes2]);
					break;
			}
		}

		/// <summary>
		/// Only the keyword is copied from the project, and customer and submitter come from an
		/// address ancestor.
		/// </summary>
		private async Task<ICoreDataObject> InitializeFieldFromProjectAsync(ICoreDataObject coreDataObject,
		                                                                    ICoreDataObject ancestorCoreDataObject,
		                                                                    IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			InitializeTicketOrigin(coreDataObject, Strings.TicketOriginPhoneCall);
			CopyFieldValue(coreDataObject[FieldNames.Keyword], ancestorCoreDataObject[FieldNames.Keyword]);

			var addressCoreDataObject = await GetPrimaryLinkedAddressAsync(ancestorCoreDataObjectCollection);

			if (addressCoreDataObject != null)
			{
				await TransferCustomerSubmitterFromAddressAsync(coreDataObject, addressCoreDataObject);
			}

			return addressCoreDataObject;
		}

		/// <summary>
		/// Origin, customer, submitter, product and service agreement are always taken from the
		/// usage. Only the usage link itself depends on the maintenance check.
		/// </summary>
		private async Task<ICoreDataObject> InitializeFieldFromProductUsageAsync(ICoreDataObject ticketCoreDataObject, ICoreDataObject productUsageCoreDataObject)
		{
			InitializeTicketOrigin(ticketCoreDataObject, Strings.TicketOriginPhoneCall);

			var maintenanceEnd = productUsageCoreDataObject[FieldNames.ProductUsage.MaintenanceEnd].GetValue<DateTime?>();

			// The usage is linked when the filter is off, when there is no maintenance end, or
			// when maintenance has not ended yet. Example: with the filter on and an end of
			// yesterday, the usage link stays empty but the other links are still copied.
			if (_session.Settings.Ticket.ProductUsageFilterDisabled ||
				maintenanceEnd == null ||
				_dateTimeInfoProvider.Now < maintenanceEnd)
			{
				await SetLinkFieldAsync(ticketCoreDataObject[FieldNames.Task.ProductUseLink], productUsageCoreDataObject);
			}

			var addressCoreDataObject = await GetLinkedDataObjectAsync(productUsageCoreDataObject[FieldNames.ProductUsage.CustomerLink]);

			if (addressCoreDataObject != null)
			{
				await TransferCustomerSubmitterFromAddressAsync(ticketCoreDataObject, addressCoreDataObject);
			}

			// Each link copy happens only when the source link resolves to a data object.
			await CopyLinkFieldAsync(productUsageCoreDataObject[FieldNames.ProductUsage.ProductLink], ticketCoreDataObject[FieldNames.Task.ProductLink]);
			await CopyLinkFieldAsync(productUsageCoreDataObject[FieldNames.ProductUsage.ServiceAgreementLink],
									 ticketCoreDataObject[FieldNames.Task.ServiceAgreementLink]);

			return addressCoreDataObject;
		}

		/// <summary>
		/// Requires Full right, a suggested value and a possible value matching the
		/// database-language text. If any of these is missing the field is unchanged; unlike
		/// SetStringValue, it never writes free text.
		/// </summary>
		private void SetSuggestedValueToDatabaseLanguageValue(ICoreField field, string valueInDatabaseLanguage)
		{
			if (field.Right < FieldRight.Full)
			{
				return;
			}

			var suggestedValue = field.GetValue<ISuggestedValue>();

			if (suggestedValue == null)
			{
				return;
			}

			var possibleValue = suggestedValue.PossibleValues?.FindByDatabaseLanguageValue(valueInDatabaseLanguage);

			if (possibleValue == null)
			{
				return;
			}

			suggestedValue.Set(possibleValue);
		}

		/// <summary>
		/// A field without a suggested value receives the string directly. A suggestion field takes
		/// the possible value whose database value equals the string. If there is no such match,
		/// free text is written only when the flag is set.
		/// </summary>
		private void SetStringValue(ICoreField field,
		                            string value,
		                            bool addToSuggestionsIfMissing = false)
		{
			if (field.Right < FieldRight.Full)
			{
				return;
			}

			var suggestedValue = field.GetValue<ISuggestedValue>();

			if (suggestedValue == null)
			{
				field.SetValue(value);

				return;
			}

			var possibleValue = suggestedValue.PossibleValues?.FindByDatabaseValue(value);

			if (possibleValue == null)
			{
				if (addToSuggestionsIfMissing)
				{
					field.SetValue(value);
				}

				return;
			}

			suggestedValue.Set(possibleValue);
		}

		private void CopyFieldValue(ICoreField targetField, ICoreField sourceField)
		{
			if (targetField.Right < FieldRight.Full)
			{
				return;
			}

			// Text-type sources are read as unformatted text and other sources as strings. A null
			// source value is passed on unchanged.
			string value = sourceField.Definition?.FieldType == FieldType.Text
							   ? sourceField.GetValue<ITextValue>()?.UnformattedText
							   : sourceField.GetValue<string>();

			// A text-type target with an existing text value gets its UnformattedText replaced.
			// Otherwise, including a text target whose value is null, SetValue is used.
			if (targetField.Definition?.FieldType == FieldType.Text)
			{
				var targetFieldValue = targetField.GetValue<ITextValue>();

				if (targetFieldValue != null)
				{
					targetFieldValue.UnformattedText = value;

					return;
				}
			}

			targetField.SetValue(value);
		}

		/// <summary>
		/// The field is read as a string and parsed. An empty or unparsable value gives null
		/// without a repository call. The organization is loaded with the address's own object
		/// type, and any exception is logged and turned into null.
		/// </summary>
		private async Task<ICoreDataObject> GetPrimaryOrganizationAsync(ICoreDataObject addressCoreDataObject)
		{
			try
			{
				var primaryOrganization = addressCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<string>();

				if (string.IsNullOrEmpty(primaryOrganization) || !GUID.TryParse(primaryOrganization, out var guid))
				{
					return null;
				}

				return await _dataObjectRepository.GetAsync(addressCoreDataObject.ObjectType, guid);
			}
			catch (Exception e)
			{
				Logger.Error("Failed get primary organization for address when creating new ticket", e);

				return null;
			}
		}

		/// <summary>
		/// A null target is skipped, and a source that does not resolve to an object leaves the
		/// target unchanged.
		/// </summary>
		private async Task CopyLinkFieldAsync(ICoreField sourceLinkField, ICoreField targetLinkField)
		{
			if (targetLinkField != null)
			{
				var linkTarget = await GetLinkedDataObjectAsync(sourceLinkField);

				if (linkTarget != null)
				{
					await SetLinkFieldAsync(targetLinkField, linkTarget);
				}
			}
		}

		/// <summary>
		/// Skips a null field, a null target, a field below Full right, and a field whose value is
		/// not a link value.
		/// </summary>
		private async Task SetLinkFieldAsync(ICoreField linkField, ICoreDataObject linkTarget)
		{
			if (linkField == null ||
				linkTarget == null ||
				linkField.Right < FieldRight.Full)
			{
				return;
			}

			var linkValue = linkField.GetValue<ILinkValue>();

			if (linkValue != null)
			{
				await linkValue.SetLinkTargetAsync(linkTarget);
			}
		}

		/// <summary>
		/// Null at any step returns null: a null field, no link value, or no link. The result is
		/// the link's target object.
		/// </summary>
		private async Task<ICoreDataObject> GetLinkedDataObjectAsync(ICoreField linkField)
		{
			var linkValue = linkField?.GetValue<ILinkValue>();

			if (linkValue == null)
			{
				return null;
			}

			var coreLink = await linkValue.GetLinkAsync();

			if (coreLink == null)
			{
				return null;
			}

			var linkedDataObject = await coreLink.GetTargetCoreDataObjectAsync();

			return linkedDataObject;
		}

		/// <summary>
		/// Searches the ancestors in the project management hierarchy for one of the Address type.
		/// </summary>
		private async Task<ICoreDataObject> GetPrimaryLinkedAddressAsync(IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			var ancestorCoreDataObject =
				await ancestorCoreDataObjectCollection.GetAncestorAsync(_specialHierarchyProvider.ProjectManagementHierarchyId,
																		ObjectTypeNames.Address);

			return ancestorCoreDataObject;
		}

		/// <summary>
		/// Translates the configured project type into its database value using the Project type's
		/// GwsType possible values; if that fails, it returns null without querying. Otherwise it
		/// queries projects linked to the company with that type, across all accessible teams, and
		/// returns the first result's GGUID or null.
		/// </summary>
		private async Task<GUID> GetSupportProjectGuidAsync(IObjectTypeDefinition projectObjectTypeDefinition, GUID companyGuid)
		{
			var projectType = _session.Settings.Ticket.SupportProjectType ?? string.Empty;
			var databaseValueOfProjectType = GetDatabaseValueForSupportProjectType(projectObjectTypeDefinition, projectType);

			if (databaseValueOfProjectType == null)
			{
				return null;
			}

			var query = new Query
						{
							Filter = new StringComparisonFilter(FieldNames.GwsType, ComparisonOperator.Equal, databaseValueOfProjectType),
							TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Project)
						};

			// This is the only link description passed, so the lookup from address to project is
			// limited to this attribute.
			var linkAttribut = new LinkQueryDescription { Attribute = "ITDPRJADR" };

			var dataObjectList = await _backend.GetLinkedDataObjects(ObjectTypeNames.Address,
																	 companyGuid,
																	 ObjectTypeNames.Project,
																	 new List<LinkQueryDescription>
																	 {
																		 linkAttribut
																	 },
																	 query);

			var projectGuid = dataObjectList?.Objects?.FirstOrDefault()?.GGUID;

			return projectGuid;
		}

		/// <summary>
		/// Null-conditional chain: a missing GwsType field, missing possible values or no matching
		/// value all give null.
		/// </summary>
		private string GetDatabaseValueForSupportProjectType(IObjectTypeDefinition projectObjectTypeDefinition, string valueInDatabaseLanguage)
		{
			var databaseValueOfProjectType = projectObjectTypeDefinition.Fields[FieldNames.GwsType]
																		?.PossibleValues
																		?.FindByDatabaseLanguageValue(valueInDatabaseLanguage)
																		?.GetDatabaseValue<string>();

			return databaseValueOfProjectType;
		}

		/// <summary>
		/// Builds a new project for editing, sets its keyword, start date and type, links it to the
		/// company address and saves it. Example: keyword setting "Support" and company name
		/// "North" give "Support North"; a null setting gives " North". Any failure is logged and
		/// returns null.
		/// </summary>
		private async Task<GUID> CreateNewSupportProjectAsync(ObjectType projectObjectType, string companyName, GUID companyGuid)
		{
			try
			{
				var newProjectCoreDataObject = _coreDataObjectFactory.CreateNewForEditing(projectObjectType);

				var projectKeyword = _session.Settings.Ticket.SupportProjectKeyword ?? string.Empty;

				var keyword = companyName != null
								  ? string.Concat(projectKeyword, " ", companyName)
								  : projectKeyword;

				newProjectCoreDataObject[FieldNames.Keyword].SetValue(keyword);

				newProjectCoreDataObject[FieldNames.Project.StartDt].SetValue(_dateTimeInfoProvider.Today);

				SetSuggestedValueToDatabaseLanguageValue(newProjectCoreDataObject[FieldNames.GwsType],
														 _session.Settings.Ticket.SupportProjectType);

				// The link is set before UpdateAsync so that the saved project already carries it.
				await SetPrimaryLinkAsync(newProjectCoreDataObject, ObjectTypeNames.Address, companyGuid);

				// The GGUID is taken from the object UpdateAsync returns, not from the unsaved
				// editing object.
				var newProjectDataObject = await _dataObjectRepository.UpdateAsync(newProjectCoreDataObject);

				var projectGuid = newProjectDataObject.GGUID;

				return projectGuid;
			}
			catch (Exception e)
			{
				Logger.Error("Failed to create new support project for address.", e);

				return null;
			}
		}

		/// <summary>
		/// An object type name that does not resolve leaves the primary link unchanged.
		/// </summary>
		private async Task SetPrimaryLinkAsync(ICoreDataObject coreDataObject, ObjectTypeName objectTypeName, GUID guid)
		{
			if (_objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out var objectType))
			{
				await SetPrimaryLinkAsync(coreDataObject, objectType, guid);
			}
		}

		private async Task SetPrimaryLinkAsync(ICoreDataObject coreDataObject, ObjectType objectType, GUID guid)
		{
			// Objects without a PRIMARYLINK hierarchy are silently left unlinked. Otherwise the
			// current parents are copied into a mutable set, the parent is replaced with the given
			// type and GUID, and the result is written back.
			if (coreDataObject.Hierarchies.TryGetHierarchy("PRIMARYLINK", out var primaryLinkHierarchy))
			{
				var hierarchicalParents = await primaryLinkHierarchy.GetParentsAsync();

				var mutableHierarchicalParents = hierarchicalParents.AsMutable();

				await mutableHierarchicalParents.ChangeParentAsync(objectType, guid);

				await primaryLinkHierarchy.SetParentsAsync(mutableHierarchicalParents);
			}
		}

		#endregion
	}
}

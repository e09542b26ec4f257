/*
 * Provides helpers for task condition handlers that check whether a linked address is blocked for
 * support, watching the task's customer and submitter link fields. A link field is resolved to its
 * target object in two awaited steps, stopping with null at any missing piece. For a contact
 * person, the blocked flag comes from the primary organization loaded through the repository when
 * that resolves; otherwise the address's own flag is used, with a missing flag counting as not
 * blocked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
	public abstract class TaskTicketSupportBlockedConditionHandlerBase : AsyncFieldListeningConditionHandlerBase
	{
		private readonly IDataObjectRepository _dataObjectRepository;

		protected override IEnumerable<FieldName> Fields { get; } = new[] { FieldNames.Task.CustomerLink, FieldNames.Task.SubmitterLink };

		protected TaskTicketSupportBlockedConditionHandlerBase(IDataObjectRepository dataObjectRepository, IMainThreadDispatcher mainThreadDispatcher) : base(mainThreadDispatcher)
		{
			_dataObjectRepository = dataObjectRepository;
		}

		protected async Task<ICoreDataObject> GetLinkFieldTargetCoreDataObjectAsync(ICoreDataObject sourceCoreDataObject, FieldName fieldName)
		{
			ILinkValue link = sourceCoreDataObject[fieldName].GetValue<ILinkValue>();

			if (link == null)
			{
				return null;
			}

			ICoreLink referenceLink = await link.GetLinkAsync();

			if (referenceLink == null)
			{
				return null;
			}

			return await referenceLink.GetTargetCoreDataObjectAsync();
		}

		private async Task<ICoreDataObject> GetPrimaryOrganizationAsync(ICoreDataObject addressCoreDataObject)
		{
			try
			{
				string primaryOrganization = addressCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<string>();

				// Empty or non-GUID text yields null, so the caller falls back to the address's
				// own flag.
				if (String.IsNullOrEmpty(primaryOrganization) || !GUID.TryParse(primaryOrganization, out GUID primaryOrganizationId))
				{
					return null;
				}

				// The organization is fetched using the contact address's own object type.
				return await _dataObjectRepository.GetAsync(addressCoreDataObject.ObjectType, primaryOrganizationId);
			}
			catch
			{
				return null;
			}
		}

		protected async Task<bool> IsBlockedForSupportAsync(ICoreDataObject addressCoreDataObject)
		{
			if (AddressUtil.GetAddressType(addressCoreDataObject) == AddressUtil.AddressType.ContactPerson)
			{
				ICoreDataObject primaryOrganization = await GetPrimaryOrganizationAsync(addressCoreDataObject);

				if (primaryOrganization != null)
				{
					// Once an organization is found, the contact's own flag is ignored, even if
					// the organization's flag is null.
					return primaryOrganization[FieldNames.Address.BlockedForSupport].GetValue<bool?>() ?? false;
				}
			}

			return addressCoreDataObject[FieldNames.Address.BlockedForSupport].GetValue<bool?>() ?? false;
		}
	}
}

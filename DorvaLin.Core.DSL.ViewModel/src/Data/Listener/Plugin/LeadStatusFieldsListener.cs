using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	/// <summary>
	/// DataObject listener for GWSLLEAD and SDX_LEAD (for online CRM scenario).
	/// The listener listens on status fields collected and qualified and does
	/// additional processing for these status fields.
	/// </summary>
	[CoreDataObjectListener("GWSLLEAD", EditingOnly = true)]
	[CoreDataObjectListener("SDX_LEAD", EditingOnly = true)]
	public class LeadStatusFieldsListener : CoreDataObjectListenerBase
	{
		/// <summary>
		/// Held in fields because the collected evaluation reads all three sources whichever one
		/// changed.
		/// </summary>
		private ICoreField _addressInformationField;
		private ILinkValue _businessCardFrontLinkValue;
		private ILinkValue _businessCardBackLinkValue;
		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			RegisterForFieldChanges(coreDataObject);
		}

		/// <summary>
		/// Register value and link change events for the lead.
		/// </summary>
		/// <param name="coreDataObject">Lead.</param>
		private void RegisterForFieldChanges(ICoreDataObject coreDataObject)
		{
			// Register for application fields value change handlers

			_addressInformationField = coreDataObject[FieldNames.Lead.AddressInfo];
			var businessCardFrontLinkField = coreDataObject[FieldNames.Lead.BusinessCardFrontLink];
			var businessCardBackLinkField = coreDataObject[FieldNames.Lead.BusinessCardBackLink];
			var accountLinkField = coreDataObject[FieldNames.Lead.AccountInformationLink];

			// Either business card link field may be absent; a null value simply counts as no link
			// in the collected check.
			_businessCardFrontLinkValue = businessCardFrontLinkField?.GetValue<ILinkValue>();
			_businessCardBackLinkValue = businessCardBackLinkField?.GetValue<ILinkValue>();
			// Unlike the business card links, the account link field is assumed present; a missing
			// field throws here.
			var customerLinkValue = accountLinkField.GetValue<ILinkValue>();

			if (_businessCardFrontLinkValue != null)
			{
				_businessCardFrontLinkValue.Changed += OnBusinessCardLinkChanged;
			}

			if (_businessCardBackLinkValue != null)
			{
				_businessCardBackLinkValue.Changed += OnBusinessCardLinkChanged;
			}

			if (customerLinkValue != null)
			{
				customerLinkValue.Changed += OnCustomerLinkChanged;
			}

			if (_addressInformationField != null)
			{
				_addressInformationField.ValueChanged += OnAddressInfoFieldValueChanged;
			}
		}
		private void OnAddressInfoFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			// Wait for batch to end
			if (eventArgs.Batched)
			{
				// Batched changes are skipped; only the unbatched change schedules an evaluation.
				return;
			}

			// Defer evaluation to event processing as evaluation can not be done in
			// value change event callback

			eventArgs.ExecuteDeferral(
				async () =>
				{
					await UpdateIsCollectFieldAsync(eventArgs.CoreDataObject);
				});
		}
		private void OnBusinessCardLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
		{
			// Defer evaluation to event processing as evaluation can not be done in
			// link change event callback

			eventArgs.ExecuteDeferral(
				async () =>
				{
					await UpdateIsCollectFieldAsync(coreDataObject);
				});
		}

		private void OnCustomerLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
		{
			// Qualified follows the customer link directly: linking sets it, unlinking clears it,
			// other change kinds leave it as is.
			switch (eventArgs.Change)
			{
				case CoreLinkChange.Added:

					// Defer evaluation to event processing as evaluation can not be done in
					// link change event callback

					eventArgs.ExecuteDeferral(
						async () =>
						{
							await LeadUtils.SetStatusFlagAsync(coreDataObject, LeadUtils.LeadStatusFlag.Qualified, true);
						});
					break;

				case CoreLinkChange.Removed:

					// Defer evaluation to event processing as evaluation can not be done in
					// link change event callback

					eventArgs.ExecuteDeferral(
						async () =>
						{
							await LeadUtils.SetStatusFlagAsync(coreDataObject, LeadUtils.LeadStatusFlag.Qualified, false);
						});
					break;

				default: break;
			}
		}

		private async Task UpdateIsCollectFieldAsync(ICoreDataObject coreDataObject)
		{
			// Collected is true if any one source has content: non-empty address text, a front
			// card link or a back card link. Clearing all three sets it back to false.
			if (!string.IsNullOrEmpty(_addressInformationField?.GetValue<string>()) ||
				(await LinkValueHasLinkAsync(_businessCardFrontLinkValue)) ||
				(await LinkValueHasLinkAsync(_businessCardBackLinkValue)))
			{
				await LeadUtils.SetStatusFlagAsync(coreDataObject, LeadUtils.LeadStatusFlag.Collected, true);
			}
			else
			{
				await LeadUtils.SetStatusFlagAsync(coreDataObject, LeadUtils.LeadStatusFlag.Collected, false);
			}
		}

		private async Task<bool> LinkValueHasLinkAsync(ILinkValue linkValue)
		{
			// A link value can exist without a linked record, so the resolved link is checked as
			// well.
			return (linkValue != null) && ((await linkValue.GetLinkAsync()) != null);
		}
	}
}

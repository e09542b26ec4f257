/*
 * Locks the amount and currency fields of an opportunity being edited as read-only when the object
 * is attached, and also locks the probability field when the probability type holds 1.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true)]
	public sealed class OpportunityFieldStateListener : CoreDataObjectListenerBase
	{
		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			base.OnDataObjectSet(coreDataObject);

			coreDataObject[FieldNames.Opportunity.TotalAmount].InputState = FieldInputState.ReadOnly;
			coreDataObject[FieldNames.Opportunity.RelativeAmount].InputState = FieldInputState.ReadOnly;
			coreDataObject[FieldNames.Currency].InputState = FieldInputState.ReadOnly;

			// A null value compares unequal to 1, so probability then stays editable.
			if (coreDataObject[FieldNames.Opportunity.ProbabilityType].GetValue<int?>() == 1)
			{
				coreDataObject[FieldNames.Opportunity.Probability].InputState = FieldInputState.ReadOnly;
			}
		}
	}
}

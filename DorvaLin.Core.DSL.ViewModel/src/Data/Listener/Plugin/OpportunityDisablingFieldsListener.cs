/*
 * While a GWOPPORTUNITY is being edited, locks the calculated amount fields. It also locks
 * PROBABILITY when the probability type is 1.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true)]
	public sealed class OpportunityDisablingFieldsListener : CoreDataObjectListenerBase
	{
		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			base.OnDataObjectSet(coreDataObject);

			coreDataObject[(FieldName)"OPPTOTALAMOUNT"].InputState = FieldInputState.ReadOnly;
			coreDataObject[(FieldName)"RELATIVEAMOUNT"].InputState = FieldInputState.ReadOnly;
			// Checking ContainsField first keeps records without a PROBABILITYTYPE field from
			// being read; on those, PROBABILITY stays editable.
			if (coreDataObject.WrappedDataObject.ContainsField((FieldName)"PROBABILITYTYPE") &&
				coreDataObject[(FieldName)"PROBABILITYTYPE"].GetValue<int>() == 1)
			{
				coreDataObject[(FieldName)"PROBABILITY"].InputState = FieldInputState.ReadOnly;
			}
		}
	}
}

/*
 * Registers two dependent types for one backend. Opportunity positions point to their opportunity
 * and receipt positions to their receipt, each through a GUID field on the position; the base
 * class uses these entries for every parent lookup.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.DependentObjects
{
	public class GwBackendDependentObjectHandler : BackendDependentObjectHandlerBase
	{
		protected override IDictionary<ObjectTypeName, BackendDependentObjectHandlerBase.DependentObjectParentDescription> ParentDescriptions { get; } = new Dictionary<ObjectTypeName, BackendDependentObjectHandlerBase.DependentObjectParentDescription>()
		{
			{ ObjectTypeNames.OpportunityPosition, new BackendDependentObjectHandlerBase.DependentObjectParentDescription(ObjectTypeNames.Opportunity, FieldNames.OpportunityPosition.OpportunityGuid) },
			{ ObjectTypeNames.ReceiptPosition, new BackendDependentObjectHandlerBase.DependentObjectParentDescription(ObjectTypeNames.Receipt, FieldNames.ReceiptPosition.ReceiptGuid) }
		};
	}
}

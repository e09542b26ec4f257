/*
 * Registers a single dependent type for the open backend: opportunity positions point to their
 * parent opportunity through the opportunity GUID field. Any other type, receipt positions
 * included, has no parent here.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.DependentObjects
{
	public class OpenBackendDependentObjectHandler : BackendDependentObjectHandlerBase
	{
		protected override IDictionary<ObjectTypeName, BackendDependentObjectHandlerBase.DependentObjectParentDescription> ParentDescriptions { get; } = new Dictionary<ObjectTypeName, BackendDependentObjectHandlerBase.DependentObjectParentDescription>()
		{
			{ ObjectTypeNames.OpportunityPosition, new BackendDependentObjectHandlerBase.DependentObjectParentDescription(ObjectTypeNames.Opportunity, FieldNames.OpportunityPosition.OpportunityGuid) },
		};
	}
}

/*
 * Relates dependent object types to their parents: it lists dependent types overall or per type,
 * and resolves a parent tag or parent type through Try methods.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.DependentObjects
{
	public interface IBackendDependentObjectHandler
	{
		IEnumerable<ObjectTypeName> AllDependentTypes { get; }
		IEnumerable<ObjectTypeName> GetDependentTypes(ObjectTypeName objectTypeName);
		bool TryGetParent(IDataObject dependentDataObject, out DataObjectTag parentDataObjectTag);
		bool TryGetParentType(ObjectTypeName dependentObjectTypeName, out ObjectTypeName parentObjectTypeName);
	}
}

/*
 * Maps dependent object types to their parent type and to the field holding the parent's GUID;
 * subclasses supply the map. Lookups work in both directions: GetDependentTypes scans every entry
 * for a given parent, while TryGetParent and TryGetParentType look up a dependent type directly.
 * TryGetParent reads the GUID text from the dependent object and builds a tag naming the parent.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.DependentObjects
{
	public abstract class BackendDependentObjectHandlerBase : IBackendDependentObjectHandler
	{
		protected class DependentObjectParentDescription
		{
			public ObjectTypeName ParentObjectTypeName { get; }
			public FieldName ParentGuidField { get; }

			public DependentObjectParentDescription(ObjectTypeName parentObjectTypeName, FieldName parentGuidField)
			{
				ParentObjectTypeName = parentObjectTypeName;
				ParentGuidField = parentGuidField;
			}
		}

		protected abstract IDictionary<ObjectTypeName, DependentObjectParentDescription> ParentDescriptions { get; }

		public IEnumerable<ObjectTypeName> AllDependentTypes => ParentDescriptions.Keys;

		public IEnumerable<ObjectTypeName> GetDependentTypes(ObjectTypeName objectTypeName)
		{
			// This is a linear scan over all entries. Results are yielded lazily, so the map is
			// read when the result is enumerated, not when the method is called.
			foreach (var parentDescription in ParentDescriptions)
			{
				if (parentDescription.Value.ParentObjectTypeName == objectTypeName)
				{
					yield return parentDescription.Key;
				}
			}
		}

		public bool TryGetParent(IDataObject dependentDataObject, out DataObjectTag parentDataObjectTag)
		{
			// A null object, a null type name or a type without a description all give false with
			// a null tag.
			if (dependentDataObject?.ObjectTypeName != null &&
				ParentDescriptions.TryGetValue(dependentDataObject.ObjectTypeName, out var parentDescription))
			{
				return TryGetParentForDescription(dependentDataObject, parentDescription, out parentDataObjectTag);
			}

			parentDataObjectTag = null;
			return false;
		}

		public bool TryGetParentType(ObjectTypeName dependentObjectTypeName, out ObjectTypeName parentObjectTypeName)
		{
			parentObjectTypeName = dependentObjectTypeName != null && ParentDescriptions.TryGetValue(dependentObjectTypeName, out var description) 
				? description.ParentObjectTypeName 
				: null;

			return parentObjectTypeName != null;
		}

		private bool TryGetParentForDescription(IDataObject dependentDataObject, DependentObjectParentDescription parentDescription, out DataObjectTag parentDataObjectTag)
		{
			var parentGuidFieldValue = dependentDataObject.GetField<string>(parentDescription.ParentGuidField);

			// Empty or unparsable GUID text gives false rather than throwing.
			if (!string.IsNullOrEmpty(parentGuidFieldValue) && GUID.TryParse(parentGuidFieldValue, out var guid))
			{
				parentDataObjectTag = new DataObjectTag(parentDescription.ParentObjectTypeName, guid);
				return true;
			}
			parentDataObjectTag = null;
			return false;
		}
	}
}

/*
 * Event data for a field value change on a core data object, carrying the names of the changed
 * fields and a flag marking whether the changes were reported as a batch.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data {
	public class CoreDataObjectFieldValuesChangedEventArgs : CoreDataChangedEventArgs {
		public IReadOnlyCollection<LorleRix.DomainEntity.FieldName> ChangedFieldNames { get; }
		public bool Batched { get; }

		internal CoreDataObjectFieldValuesChangedEventArgs(ICoreDataObject coreDataObject, IReadOnlyCollection<LorleRix.DomainEntity.FieldName> changedFieldNames, bool batched) : base(coreDataObject) {
			ChangedFieldNames = changedFieldNames;
			Batched = batched;
		}
	}
}

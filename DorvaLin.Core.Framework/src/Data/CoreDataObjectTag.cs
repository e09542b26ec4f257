/*
 * Immutable record of a core data object's type, GGUID and ETag string, all stored exactly as
 * given.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data {
	public sealed class CoreDataObjectTag {
		public ObjectType ObjectType { get; }
		public GUID GGUID { get; }
		public string ETag { get; }

		public CoreDataObjectTag(ObjectType objectType, GUID gguid, string etag) {
			ObjectType = objectType;
			GGUID = gguid;
			ETag = etag;
		}
	}
}

/*
 * Sync client identity: id and device id are settable; app version, dossier update marker,
 * features and dossier object types are read-only.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncId
	{
		string Id { get; set; }

		string DeviceId { get; set; }

		string AppVersionId { get; }

		string DossierLastUpdate { get; }

		ISet<SyncFeature> Features { get; }

		IReadOnlyCollection<ObjectTypeName> DossierObjectTypes { get; }
	}
}

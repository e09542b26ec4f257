using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
namespace LorleRix.DomainEntity.Synchronization
{
	/// <summary>
	/// Create starts at 1; the default 0 is None, no change. The names after LinkForward are the
	/// local stores' other names for the same operations, so a change set under one is read under
	/// the other; SyncOperationTypeConverter writes each value under its first name.
	/// </summary>
	[JsonConverter(typeof(SyncOperationTypeConverter))]
	public enum SyncOperationType
	{
		None = 0,
		Create = 1,
		Update,
		Delete,
		Refresh,
		Acknowledge,
		LinkForward,
		CreatedOffline = Create,
		Inserted = Create,
		Updated = Update,
		ModifiedOffline = Update,
		Deleted = Delete,
		DELETE = Delete,
		NothingChanged = None
	}
}

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace LorleRix.DomainEntity.Synchronization
{
	/// <summary>
	/// Starts at 1, so the default 0 is no named operation.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SyncOperationType
	{
		Create = 1,
		Update,
		Delete,
		Refresh,
		Acknowledge
	}
}

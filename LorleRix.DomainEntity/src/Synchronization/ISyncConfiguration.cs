/*
 * Pairs editable sync settings with a read-only configuration state.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncConfiguration
	{
		SyncSettings Settings { get; set; }

		SyncConfigurationState State { get; }
	}
}

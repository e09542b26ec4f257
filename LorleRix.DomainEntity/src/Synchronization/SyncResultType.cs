/*
 * Outcome of a sync: Success is 0, the default, and Failed is 1.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public enum SyncResultType
	{
		Success,
		Failed
	}
}

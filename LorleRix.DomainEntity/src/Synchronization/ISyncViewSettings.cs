/*
 * Optional view and record limits, plus a per-view offline record count check.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncViewSettings
	{
		int? ViewLimit { get; set; }

		int? ViewRecordLimit { get; set; }

		bool ExceedsOfflineRecordCount(IViewObject view);
	}
}

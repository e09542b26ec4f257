/*
 * Sync causes, one bit each, so several combine in one value; zero is unnamed.
 */
using System;
namespace LorleRix.DomainEntity.Synchronization
{
	[Flags]
	public enum SyncTrigger
	{
		OfflineEnabled = 1 << 0,
		ConfigurationChanged = 1 << 1,
		Manual = 1 << 2,
		Background = 1 << 3,
		DataObjectSaved = 1 << 4,
		FavoriteChanged = 1 << 5
	}
}

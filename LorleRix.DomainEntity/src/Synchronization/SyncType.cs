/*
 * Sync kinds as bit flags. Full is 3, Quick's bit plus bit 1, so HasFlag(Quick) is also true for
 * Full.
 */
using System;
namespace LorleRix.DomainEntity.Synchronization
{
	[Flags]
	public enum SyncType
	{
		Quick = 1 << 0,
		Full = Quick + (1 << 1),
		Delta = 1 << 2,
		Incremental = 1 << 3,
		Pull = 1 << 4,
		Push = 1 << 5,
		FormSyncData = 1 << 6,
		RequestSyncData = 1 << 7,
		FileStorage = 1 << 8,
		Database = 1 << 9,
		Initial = 1 << 10,
		Active = 1 << 11,
		All = 1 << 12,
		Uploads = 1 << 13,
		Links = 1 << 14,
		MetadataSyncForModifiedObjectTypes = 1 << 15,
		ModifiedObjects = 1 << 16,
		SynchronizeAllViews = 1 << 17
	}
}

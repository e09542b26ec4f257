using System;
namespace LorleRix.DomainEntity.Synchronization
{
	[Flags]
	public enum SyncType
	{
		/// <summary>
		/// Full is 3 and includes the Quick bit, so a Full sync also tests true for Quick.
		/// </summary>
		Quick = 1 << 0,
		Full = Quick + (1 << 1)
	}
}

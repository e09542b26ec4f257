/*
 * Declares typed key-value setting storage that returns a default on reads, with reset operations.
 * OfflineOwner names three owners: none, another user or the current user.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.SettingStorage
{
	public interface ISettingStorage
	{
		void Store<T>(string key, T value);
		T Read<T>(string key, T defaultValue);
		void Reset();
		void ResetASettingForAllUsers<T>(UserSpecificSetting<T> setting);
	}

	public enum OfflineOwner
	{
		None,
		OtherUser,
		CurrentUser
	}
}

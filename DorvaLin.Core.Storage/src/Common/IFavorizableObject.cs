/*
 * Exposes an object's GUID, type name and favorite flag, all read-only.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common
{
	public interface IFavorizableObject
	{
		GUID GGUID { get; }
		ObjectTypeName ObjectTypeName { get; }

		bool IsFavorite { get; }
	}
}

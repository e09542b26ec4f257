/*
 * Treats two permissions as equal when their RightOwnerGguid values match, with GetHashCode
 * returning 0 for a null permission or a null owner GUID.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
	internal class SamePermissionOwnerEqualityComparer : IEqualityComparer<Permission>
	{
		public bool Equals(Permission x, Permission y)
		{
			// Don't compare RightOwnerName. Are still the same
			return Equals(x.RightOwnerGguid, y.RightOwnerGguid);
		}

		public int GetHashCode(Permission permission)
		{
			return permission?.RightOwnerGguid?.GetHashCode() ?? 0;
		}
	}
}

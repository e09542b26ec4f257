/*
 * Smart search on/off switch plus the object types it covers.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Settings
{
	public interface ISmartSearchSettingsObject
	{
		bool IsActive { get; set; }

		List<ObjectTypeName> ObjectTypes { get; set; }
	}
}

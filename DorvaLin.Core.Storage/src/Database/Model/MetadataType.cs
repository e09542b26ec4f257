/*
 * Lists the kinds of metadata kept in the offline database. Subscription is marked obsolete and
 * carries the message that it should no longer be stored.
 */
using System;

namespace DorvaLin.Core.Storage.Database.Model
{
	public enum MetadataType
	{
		DataObjectDescription,
		Schema,
		Metadata,
		Users,
		Groups,
		Resources,
		SyncInfo,
		UserSelf,
		AddressFieldRelation,
		/// <summary>
		/// Removing this member would shift the implicit numeric value of every member after it.
		/// </summary>
		[Obsolete ("This type should not longer be stored in the offline database.")]Subscription,
		Apps,
		Settings,
		ServerVersion,
		Tags,
		PublicHolidays,
		CacheOwner,
		ServerProperty,
		ScriptLibraries,
	}
}

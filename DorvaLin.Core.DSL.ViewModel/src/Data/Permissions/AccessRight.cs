/*
 * A fixed set of six access rights, each pairing the name used by the server with a
 * PermissionRight. The private constructor means only these instances exist. Caption fetches
 * localized text through delegates, so the current string resources are read on each access.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Permissions
{
	public sealed class AccessRight
	{
		/// <summary>
		/// ReadAccess
		/// </summary>
		public static readonly AccessRight Read = new AccessRight("READ", PermissionRight.Read);
		/// <summary>
		/// DuplicateAccess
		/// </summary>
		public static readonly AccessRight Duplicate = new AccessRight("DUPLICATE", PermissionRight.Duplicate);
		/// <summary>
		/// MoveAccess
		/// </summary>
		public static readonly AccessRight Move = new AccessRight("READ_CHANGE_TIMES", PermissionRight.Move);
		/// <summary>
		/// EditAccess
		/// </summary>
		public static readonly AccessRight Edit = new AccessRight("EDIT", PermissionRight.Edit);
		/// <summary>
		/// DeleteAccess
		/// </summary>
		public static readonly AccessRight Delete = new AccessRight("DELETE", PermissionRight.Delete);
		/// <summary>
		/// FullAccess
		/// </summary>
		public static readonly AccessRight FullAccess = new AccessRight("FULL", PermissionRight.Full);

		/// <summary>
		/// Holds one entry per PermissionRight used by the six instances, so every Caption lookup
		/// finds its key.
		/// </summary>
		private static readonly IDictionary<PermissionRight, Func<string>> s_Translations = new Dictionary<PermissionRight, Func<string>>
		{
			{PermissionRight.Read, () => Strings.ForeignEditPermissionRead},
			{PermissionRight.Duplicate, () => Strings.ForeignEditPermissionDuplicate},
			{PermissionRight.Move, () => Strings.ForeignEditPermissionMove},
			{PermissionRight.Edit, () => Strings.ForeignEditPermissionEdit},
			{PermissionRight.Delete, () => Strings.ForeignEditPermissionDelete},
			{PermissionRight.Full, () => Strings.ForeignEditPermissionFull }
		};

		/// <summary>
		/// Looked up on each access, so the text follows the current resource strings.
		/// </summary>
		public string Caption => s_Translations[PermissionRight]();

		/// <summary>
		/// Used to match against the server's list of available permissions; for Move this is
		/// READ_CHANGE_TIMES.
		/// </summary>
		public string ServerName { get; }

		public PermissionRight PermissionRight { get; }

		private AccessRight(string serverName, PermissionRight permissionRight)
		{
			ServerName = serverName;
			PermissionRight = permissionRight;
		}
	}
}

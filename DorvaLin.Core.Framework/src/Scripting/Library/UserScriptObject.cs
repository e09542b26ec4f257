/*
 * Global "user" object giving scripts the session owner's admin flag, address guid, licensing,
 * preferred country and group membership. Create looks the owner up by guid among user permission
 * owners and, when none matches, builds a minimal owner from session data, so a script always gets
 * an object; membership checks then run against that owner's AllGroups.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	[GlobalScriptObject("user")]
	public class UserScriptObject : ScriptPermissionOwner
	{
		public class ScriptCountry : ScriptObjectBase
		{
			public ScriptCountry(string code, string name)
			{
				Code = code;
				Name = name;
			}

			[ScriptObjectProperty("code")]
			public string Code { get; }

			[ScriptObjectProperty("name")]
			public string Name { get; }
		}

		private readonly ICountryRepository _countryRepository;
		private readonly ISession _session;

		public static UserScriptObject Create(
			ISession session,
			ICorePermissionOwnerRepository corePermissionOwnerRepository,
			ICountryRepository countryRepository
		)
		{
			if (!corePermissionOwnerRepository
					.GetAll(CorePermissionOwnerType.User)
					.TryGetByGuid(session.Owner.Guid, out ICorePermissionOwner permissionOwner))
			{
				// The fallback copies display name, admin flag, oid and guid from the session
				// owner.
				permissionOwner = CreateFallbackPermissionOwner(session.Owner);
			}

			return new UserScriptObject(session, countryRepository, permissionOwner);
		}

		private static ICorePermissionOwner CreateFallbackPermissionOwner(ISessionOwner owner)
		{
			var user = new UserObject
			{
				DisplayName = owner.DisplayName,
				Administrator = owner.Administrator,
				Oid = owner.Oid,
				GGUID = owner.Guid
			};

			// The lambda answers every guid lookup with null.
			return new CorePermissionOwner<UserObject>(user, guid => null, false);
		}


		[ScriptObjectProperty("administrator")]
		public bool Administrator => _session.Owner.Administrator;

		[ScriptObjectProperty("addressGguid")]
		public object AddressGuid => _session.Owner.AddressGuid?.ToString() ?? ScriptValues.Undefined;

		private UserScriptObject(ISession session, ICountryRepository countryRepository, ICorePermissionOwner permissionOwner)
			: base(permissionOwner)
		{
			_session = session;
			_countryRepository = countryRepository;
		}

		[ScriptObjectMethod("isMember")]
		public bool IsMember(object group)
		{
			// Script numbers arrive as int or double and both become an int oid, so 12.0 checks
			// oid 12, while Convert.ToInt32 rounds halves to even, so 12.5 checks 12 and 13.5
			// checks 14. A string is cast to GUID, a GUID is used directly, and any other type
			// throws ScriptInvalidParameterException naming that type.
			switch (group)
			{
				case int _:
				case double _:
					return IsMember(Convert.ToInt32(group));

				case string _:
					return IsMember((GUID)(string)group);

				case GUID _:
					return IsMember((GUID)group);

				default:
					throw new ScriptInvalidParameterException("OID or GUID", group.GetType().Name);
			}
		}

		private bool IsMember(int groupOid)
		{
			// Matches the oid against Id; the GUID overload matches Gguid instead.
			return PermissionOwner.AllGroups.Any(group => group.Id == groupOid);
		}

		private bool IsMember(GUID groupGuid)
		{
			return PermissionOwner.AllGroups.Any(group => group.Gguid == groupGuid);
		}

		[ScriptObjectMethod("hasLicense")]
		public bool HasLicense(string moduleId)
		{
			return _session.Owner.IsModuleLicensed(moduleId);
		}

		[ScriptObjectProperty("country")]
		public ScriptCountry Country => GetCountry();

		private ScriptCountry GetCountry()
		{
			var isoCode = _session.Owner.PreferredCountry;
			// An empty or null code, or one the repository cannot name, gives the name
			// "<unknown>"; the code itself is passed through unchanged, even when null.
			var name = !string.IsNullOrEmpty(isoCode)
					&& _countryRepository.TryGetCountryNameFromIsoCode(isoCode, out string countryName)
					? countryName
					: "<unknown>";

			return new ScriptCountry(isoCode, name);
		}
	}
}

/*
 * Gives scripts lookups of permission owners: one owner by id or display name, lists of owners,
 * and the special all-of-type owners for users and resources. Each lookup asks the repository for
 * owners of types converted from ScriptPermissionOwnerType names, and the factory wraps each hit
 * before it reaches the script. Lookup misses return ScriptValues.Undefined, while the ALL_*
 * properties return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    public class GlobalScriptPermissionOwnerObject : ScriptObjectBase
    {
        private readonly ICorePermissionOwnerRepository _permissionOwnerRepository;
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;

        [ScriptObjectProperty("Type")]
        public EnumScriptObject Type { get; }

        [ScriptObjectProperty("ALL_USERS")]
        public ScriptPermissionOwner AllUsers => GetAllPermissionOwner(CorePermissionOwnerType.User);

        [ScriptObjectProperty("ALL_RESOURCES")]
        public ScriptPermissionOwner AllResources => GetAllPermissionOwner(CorePermissionOwnerType.Resource);

        [ScriptObjectProperty("ALL_PORTAL_USERS")]
        public ScriptPermissionOwner AllPortalUsers => null;

        public GlobalScriptPermissionOwnerObject(ICorePermissionOwnerRepository permissionOwnerRepository, IScriptPermissionOwnerFactory scriptPermissionOwnerFactory)
        {
            _permissionOwnerRepository = permissionOwnerRepository;
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;

            Type = new StringEnumScriptObject<ScriptPermissionOwnerType>();
        }

        [ScriptObjectMethod("fromId")]
        public object FromId(int id)
        {
            var collection = GetPermissionOwners();
            if (collection == null || !collection.TryGetById(id, out var permissionOwner))
            {
                return ScriptValues.Undefined;
            }

            return _scriptPermissionOwnerFactory.CreateOwner(permissionOwner);
        }

        [ScriptObjectMethod("fromName")]
        public object FromName(string name, string type = null)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var collection = !string.IsNullOrEmpty(type) ? GetPermissionOwners(type) : GetPermissionOwners();
            // A matching all-of-type owner is treated as not found, so the script gets Undefined
            // for it.
            if (collection == null || !collection.TryGetByDisplayName(name, out var permissionOwner) || permissionOwner.AllOfTypeOwner)
            {
                return ScriptValues.Undefined;
            }

            return _scriptPermissionOwnerFactory.CreateOwner(permissionOwner);
        }

        [ScriptObjectMethod("all")]
        public object All(string type = null)
        {
            var collection = !string.IsNullOrEmpty(type) ? GetPermissionOwners(type) : GetPermissionOwners();
            if (collection == null)
            {
                return ScriptValues.Undefined;
            }

            return collection.Where(owner => !owner.AllOfTypeOwner).Select(owner => _scriptPermissionOwnerFactory.CreateOwner(owner));
        }

        /// <summary>
        /// With no arguments params passes an empty array, which FromScriptPermissionTypes expands
        /// to every script owner type.
        /// </summary>
        private ICorePermissionOwnerCollection GetPermissionOwners(params string[] types)
        {
            return _permissionOwnerRepository.GetAll(FromScriptPermissionTypes(types).ToArray());
        }

        /// <summary>
        /// Names are skipped silently if they are null, are not ScriptPermissionOwnerType members
        /// (Enum.TryParse is case-sensitive here but also accepts numeric strings), or have no core
        /// equivalent. A non-empty list of only unknown names is not expanded, so the repository
        /// gets an empty array.
        /// </summary>
        private IEnumerable<CorePermissionOwnerType> FromScriptPermissionTypes(params string[] stringTypes)
        {
            if (stringTypes == null || !stringTypes.Any())
            {
                stringTypes = Enum.GetNames(typeof(ScriptPermissionOwnerType));
            }

            foreach (var stringType in stringTypes)
            {
                if (stringType == null || !Enum.TryParse(stringType, out ScriptPermissionOwnerType permissionType))
                {
                    continue;
                }

                var coreType = permissionType.ToCorePermissionOwnerType();
                if (!coreType.HasValue)
                {
                    continue;
                }

                yield return coreType.Value;
            }
        }

        /// <summary>
        /// Returns null when the repository has no such owner, rather than ScriptValues.Undefined.
        /// </summary>
        private ScriptPermissionOwner GetAllPermissionOwner(CorePermissionOwnerType type)
        {
            var owner = _permissionOwnerRepository.GetAllOfTypeOwner(type);
            if (owner == null)
            {
                return null;
            }

            return _scriptPermissionOwnerFactory.CreateOwner(owner);
        }
    }
}

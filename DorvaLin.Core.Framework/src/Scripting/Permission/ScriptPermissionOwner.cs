/*
 * Wraps a core permission owner so scripts can read its id, display name, type and enabled flag,
 * and can query group membership. Type names cross the boundary as the upper-case script enum
 * names, converted through the extension methods. members and directMembers turn optional type
 * names into a set of script types, filter the group's members by that set and wrap each match in
 * a new instance. The membership checks work the other way round, looking this owner up in the
 * given group's member list. All results come back as already completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    public class ScriptPermissionOwner : ScriptObjectBase
    {
        public ICorePermissionOwner PermissionOwner { get; }

        [ScriptObjectProperty("id")]
        public int Id => PermissionOwner.Id;

        [ScriptObjectProperty("name")]
        public string Name => PermissionOwner.DisplayName;

        /// <summary>
        /// Null when the core type has no script counterpart, so scripts see no type name at all.
        /// </summary>
        [ScriptObjectProperty("type")]
        public string Type => PermissionOwner.Type.ToScriptPermissionOwnerType()?.ToString();

        [ScriptObjectProperty("enabled")]
        public bool Enabled => PermissionOwner.Enabled;


        public ScriptPermissionOwner(ICorePermissionOwner permissionOwner)
        {
            PermissionOwner = permissionOwner;
        }

        [ScriptObjectMethod("is")]
        public bool Is(string scriptType)
        {
            // Enum.TryParse is case-sensitive here, so "GROUP" matches a group but "group" does
            // not; a name that does not parse gives false instead of an error.
            if (Enum.TryParse(scriptType, out ScriptPermissionOwnerType val))
                return val == PermissionOwner.Type.ToScriptPermissionOwnerType();
            return false;
        }

        [ScriptObjectMethod("members")]
        public Task<IEnumerable<ScriptPermissionOwner>> Members(params object[] types)
        {
            // Only groups have members, so calling this on a user or resource throws before the
            // arguments are read.
            if (PermissionOwner.Type != CorePermissionOwnerType.Group)
                throw new ArgumentException("Permission owner should be a group");
            // Each argument is cast to string, so a non-string argument makes Cast throw when
            // ToArray runs.
            var typesToInclude = GetTypesToInclude(types.Cast<string>().ToArray());
            // Using AllMembers rather than DirectMembers is the only difference from
            // directMembers. The wrappers are built fresh by WrapOwner, not taken from
            // ScriptPermissionOwnerFactory.
            return Task.FromResult(GetMembersByType(PermissionOwner.AllMembers, typesToInclude).Select(WrapOwner));
        }

        [ScriptObjectMethod("directMembers")]
        public Task<IEnumerable<ScriptPermissionOwner>> DirectMembers(params object[] types)
        {
            if (PermissionOwner.Type != CorePermissionOwnerType.Group)
                throw new ArgumentException("Permission owner should be a group");
            var typesToInclude = GetTypesToInclude(types.Cast<string>().ToArray());
            return Task.FromResult(GetMembersByType(PermissionOwner.DirectMembers, typesToInclude).Select(WrapOwner));
        }

        [ScriptObjectMethod("isMemberOf")]
        public Task<bool> IsMemberOf(ScriptPermissionOwner group)
        {
            // The argument, not this owner, must be the group, because membership is checked by
            // finding this owner in the group's AllMembers.
            if (group == null || group.PermissionOwner.Type != CorePermissionOwnerType.Group)
                throw new ArgumentException("Permission owner should be a group");
            return Task.FromResult(
                group.PermissionOwner.AllMembers.Contains(PermissionOwner)
            );
        }

        [ScriptObjectMethod("isDirectMemberOf")]
        public Task<bool> IsDirectMemberOf(ScriptPermissionOwner group)
        {
            if (group == null || group.PermissionOwner.Type != CorePermissionOwnerType.Group)
                throw new ArgumentException("Permission owner should be a group");
            return Task.FromResult(
                group.PermissionOwner.DirectMembers.Contains(PermissionOwner)
            );
        }

        private IEnumerable<ICorePermissionOwner> GetMembersByType(IEnumerable<ICorePermissionOwner> members, IEnumerable<ScriptPermissionOwnerType> types)
        {
            // Inner join on script type: an owner whose type maps to null never matches, and a
            // type listed twice yields the owner twice. For example, types USER, USER returns each
            // user member two times.
            return members.Join(
                types,
                owner => owner.Type.ToScriptPermissionOwnerType(),
                type => (ScriptPermissionOwnerType?)type,
                (owner, type) => owner
            );
        }

        private IEnumerable<ScriptPermissionOwnerType> GetTypesToInclude(string[] scriptTypes)
        {
            // No type names means all script owner types, so members() with no arguments returns
            // every member whose type has a script counterpart.
            if (scriptTypes == null || !scriptTypes.Any())
                return (ScriptPermissionOwnerType[])Enum.GetValues(typeof(ScriptPermissionOwnerType));
            var typesLst = new List<ScriptPermissionOwnerType>();
            // Names that do not parse are dropped silently, and if none parse the list is empty
            // and no members match. For example, members("user") returns nothing because parsing
            // is case-sensitive.
            foreach (var scriptType in scriptTypes)
                if (Enum.TryParse(scriptType, out ScriptPermissionOwnerType val))
                    typesLst.Add(val);
            return typesLst;
        }

        private ScriptPermissionOwner WrapOwner(ICorePermissionOwner owner)
        {
            return new ScriptPermissionOwner(owner);
        }
    }
}

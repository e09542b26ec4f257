/*
 * Wraps one core direct permission entry for scripts, exposing its owner, level and role as
 * read-only properties. The owner wrapper is created anew through the factory on each read. The
 * level is mapped to the script enum and is null when it has no counterpart.
 */
using System;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    public class ScriptPermissionEntry : ScriptObjectBase
    {
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;

        public ICoreDirectPermissionEntry PermissionEntry { get; }

        [ScriptObjectProperty("owner")]
        public ScriptPermissionOwner Owner => _scriptPermissionOwnerFactory.CreateOwner(PermissionEntry.Owner);

        [ScriptObjectProperty("permission")]
        public int? Permission => (int?)PermissionEntry.Level.Type.ToScriptDirectPermissionLevel();

        [ScriptObjectProperty("role")]
        public object Role => GetRole();


        public ScriptPermissionEntry(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, ICoreDirectPermissionEntry permissionEntry)
        {
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            PermissionEntry = permissionEntry;
        }

        /// <summary>
        /// An empty role is reported to scripts as undefined, not as an empty id.
        /// </summary>
        private object GetRole()
        {
            if (PermissionEntry.Role.IsEmpty)
            {
                return ScriptValues.Undefined;
            }

            return PermissionEntry.Role.Id;
        }
    }
}

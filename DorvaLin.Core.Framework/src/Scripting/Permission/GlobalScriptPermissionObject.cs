/*
 * Exposes a global script object named Permission whose own properties are External and Owner. Any
 * other property name a script reads is answered by a private enum object of direct permission
 * levels, and the attribute asks for those lookups to be cached.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    [GlobalScriptObject("Permission")]
    [ScriptObjectWithUndefinedProperties(CacheUndefinedProperties = true)]
    public class GlobalScriptPermissionObject : ScriptObjectBase
    {
        private readonly EnumScriptObject _directPermissionLevels;

        [ScriptObjectProperty("External")]
        public EnumScriptObject External { get; }

        [ScriptObjectProperty("Owner")]
        public GlobalScriptPermissionOwnerObject Owner { get; }

        public GlobalScriptPermissionObject(GlobalScriptPermissionOwnerObject ownerObject)
        {
            _directPermissionLevels = new EnumScriptObject<ScriptDirectPermissionLevel>();
            External = new EnumScriptObject<ScriptExternalPermissionLevel>();
            Owner = ownerObject;
        }

        /// <summary>
        /// Forwards name enumeration to the direct-levels enum, so its members look like properties
        /// defined on this object.
        /// </summary>
        public override IEnumerable<string> GetUndefinedPropertyNames()
        {
            return _directPermissionLevels.GetUndefinedPropertyNames();
        }

        /// <summary>
        /// A name the direct-levels enum lacks gets whatever that enum returns for it.
        /// </summary>
        public override object GetUndefinedPropertyValue(string propertyName)
        {
            return _directPermissionLevels.GetUndefinedPropertyValue(propertyName);
        }
    }
}

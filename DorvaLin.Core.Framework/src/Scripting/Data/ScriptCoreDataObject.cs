/*
 * Exposes one core data object to scripts through the "type" and "permissions" properties, an
 * "isNew" method, and every non-array field of its type definition as a dynamically named
 * property. The type and permission wrappers are built on first read and reused for the life of
 * this instance. Field values are wrapped afresh on each lookup through
 * ScriptCoreFieldBase.Create, using the execution options provider given at construction.
 */
using System.Linq;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using DorvaLin.Core.Framework.Scripting.Permission;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    [ScriptObjectWithUndefinedProperties(CacheUndefinedProperties = true)]
    public class ScriptCoreDataObject : ScriptObjectBase
    {
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
        private readonly IScriptExecutionOptionsProvider _scriptExecutionOptionsProvider;

        private readonly ICoreDataObject _coreDataObject;

        private ScriptObjectTypeDefinition _type;
        private ScriptDataObjectPermissionHandler _permissions;

        [ScriptObjectProperty("type")]
        public ScriptObjectTypeDefinition Type
        {
            get
            {
                // Built from the wrapped object's type definition on the first read only, and
                // later reads return the same wrapper.
                if (_type == null)
                {
                    _type = new ScriptObjectTypeDefinition(_coreDataObject.ObjectTypeDefinition);
                }

                return _type;
            }
        }

        [ScriptObjectProperty("permissions")]
        public ScriptDataObjectPermissionHandler Permissions
        {
            get
            {
                if (_permissions == null)
                {
                    // Created once and reused after that. It combines the permission owner factory
                    // with the wrapped object's own permissions.
                    _permissions = new ScriptDataObjectPermissionHandler(
                        _scriptPermissionOwnerFactory, _coreDataObject.Permissions);
                }

                return _permissions;
            }
        }

        public ScriptCoreDataObject(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreDataObject coreDataObject)
        {
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            _scriptExecutionOptionsProvider = scriptExecutionOptionsProvider;

            _coreDataObject = coreDataObject;
        }

        [ScriptObjectMethod("isNew")]
        public bool IsNew()
        {
            return _coreDataObject.IsNew;
        }

        /// <summary>
        /// Names are taken from the type definition's field table, leaving out array fields. Each
        /// FieldName is converted to a string for the script side.
        /// </summary>
        public override IEnumerable<string> GetUndefinedPropertyNames()
        {
            return _coreDataObject.ObjectTypeDefinition.Fields.Values
                .Where(field => !field.IsArray)
                .Select(field => (string) field.FieldName);
        }

        public override object GetUndefinedPropertyValue(string propertyName)
        {
            // The name is converted back to FieldName for the indexer. This lookup does not itself
            // skip array fields, so that filtering happens only in GetUndefinedPropertyNames.
            var field = _coreDataObject[(FieldName)propertyName];

            return ScriptCoreFieldBase.Create(_scriptExecutionOptionsProvider, field);
        }
    }
}

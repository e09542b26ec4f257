/*
 * Wraps an object type definition for scripts: fixed properties report its name and its read,
 * edit, create, delete, link, tag and user-sensitivity flags, each read live from the wrapped
 * definition, while each field is reachable as an extra property named after it.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    [ScriptObjectWithUndefinedProperties(CacheUndefinedProperties = true)]
    public class ScriptObjectTypeDefinition : ScriptObjectBase
    {
        private readonly IObjectTypeDefinition _objectTypeDefinition;

        #region Properties

        [ScriptObjectProperty("name")] public string Name => (string) _objectTypeDefinition.ObjectType.Name;

        [ScriptObjectProperty("readable")]
        public bool Readable => _objectTypeDefinition.CanRead;

        [ScriptObjectProperty("editable")]
        public bool Editable => _objectTypeDefinition.CanEdit;

        [ScriptObjectProperty("creatable")]
        public bool Creatable => _objectTypeDefinition.CanCreate;

        [ScriptObjectProperty("deletable")]
        public bool Deletable => _objectTypeDefinition.CanDelete;

        [ScriptObjectProperty("linkable")]
        public bool Linkable => _objectTypeDefinition.IsLinkable;

        [ScriptObjectProperty("taggable")]
        public bool Taggable => _objectTypeDefinition.IsTaggable;

        [ScriptObjectProperty("userSensitive")]
        public bool UserSensitive => _objectTypeDefinition.IsUserSensitive;

        #endregion

        #region Constructors

        public ScriptObjectTypeDefinition(IObjectTypeDefinition objectTypeDefinition)
        {
            _objectTypeDefinition = objectTypeDefinition;
        }

        #endregion

        #region Methods

        public override IEnumerable<string> GetUndefinedPropertyNames()
        {
            // Only non-array fields are listed: a type with a plain field Title and an array field
            // Tags lists only Title, though GetUndefinedPropertyValue still resolves Tags when
            // asked by name.
            return _objectTypeDefinition.Fields.Values.Where(field => !field.IsArray).Select(field => (string)field.FieldName);
        }

        public override object GetUndefinedPropertyValue(string propertyName)
        {
            // Unknown names yield the shared NullScriptFieldDefinition.Instance instead of null; a
            // known name builds a new ScriptFieldDefinition on each call.
            return _objectTypeDefinition.Fields.TryGetValue(propertyName, out var field) ? new ScriptFieldDefinition(field) : NullScriptFieldDefinition.Instance;
        }

        #endregion
    }
}

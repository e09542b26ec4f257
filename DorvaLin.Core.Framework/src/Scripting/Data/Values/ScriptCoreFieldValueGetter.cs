/*
 * Reads one data field for scripts: the field's own definition picks the conversion in the base
 * class, and each typed read goes straight to the field.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public class ScriptCoreFieldValueGetter : ScriptCoreValueGetter
    {
        private readonly ICoreField _coreField;

        protected override IFieldDefinition FieldDefinition => _coreField.Definition;

        public ScriptCoreFieldValueGetter(ICoreField coreField)
        {
            _coreField = coreField;
        }

        protected override T GetValue<T>() => _coreField.GetValue<T>();
    }
}

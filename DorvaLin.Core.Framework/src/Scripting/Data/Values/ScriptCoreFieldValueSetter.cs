/*
 * Writes one data field from a script value: the field definition's type picks the conversion in
 * the base class, and the converted, typed value is handed to the field's SetValue.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public class ScriptCoreFieldValueSetter : ScriptCoreValueSetter
    {
        private readonly ICoreField _coreField;

        protected override FieldType FieldType => _coreField.Definition.FieldType;

        public ScriptCoreFieldValueSetter(ICoreField coreField)
        {
            _coreField = coreField;
        }

        protected override void SetValue<T>(T value) => _coreField.SetValue(value);
    }
}

/*
 * Wraps a field whose definition is a database field, reading and writing its raw value on the
 * field's data object through the shared DatabaseFieldHandler instance. Create looks the
 * definition up once, by field name, in the field's object type. It returns null when the name is
 * missing or the definition is not a database field, so callers must check for null. Get, Set and
 * CopyTo then all reuse that stored definition.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    internal class BackendValue : IBackendValue
    {
        private readonly IFieldHandlerField _field;
        public static IBackendValue Create(IFieldHandlerField field)
        {
            IFieldDefinition fieldDefinition;
            if (!TryGetBackendFieldDefinition(field, out fieldDefinition))
            {
                return null;
            }

            return new BackendValue(field, fieldDefinition);
        }

        public IFieldDefinition BackendFieldDefinition { get; }

        private BackendValue(IFieldHandlerField field, IFieldDefinition backendFieldDefinition)
        {
            _field = field;
            BackendFieldDefinition = backendFieldDefinition;
        }

        public object Get()
        {
            return DatabaseFieldHandler.Instance.GetValue<object>(_field.DataObject, BackendFieldDefinition);
        }

        public void Set(object value)
        {
            Set(_field.DataObject, BackendFieldDefinition, value);
        }
        
        public void CopyTo(IFieldHandlerField targetField)
        {
            object value = Get();
            // The target is written with this instance's definition, not one looked up on the
            // target field, so both data objects are expected to share that definition.
            Set(targetField.DataObject, BackendFieldDefinition, value);
        }

        private static bool TryGetBackendFieldDefinition(IFieldHandlerField field, out IFieldDefinition fieldDefinition)
        {
            FieldDefinition fieldDef;
            if (!field.ObjectTypeDefinition.Fields.TryGetValue(field.Name, out fieldDef) || !fieldDef.IsDatabaseField)
            {
                fieldDefinition = null;
                return false;
            }

            fieldDefinition = fieldDef;
            return true;
        }

        private static void Set(LorleRix.DomainEntity.IDataObject dataObject, IFieldDefinition fieldDefinition, object value)
        {
            DatabaseFieldHandler.Instance.SetValue<object>(dataObject, fieldDefinition, value);
        }
    }
}

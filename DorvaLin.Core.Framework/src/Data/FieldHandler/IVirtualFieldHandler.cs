/*
 * Dependent field handler bound to one object type name and field name, whose
 * ExtendFieldDefinition can modify that field's definition within its object type definition.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IVirtualFieldHandler : IDependentFieldHandler, IFieldHandler
    {
        ObjectTypeName ObjectTypeName { get; }

        FieldName FieldName { get; }

        void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition);
    }
}

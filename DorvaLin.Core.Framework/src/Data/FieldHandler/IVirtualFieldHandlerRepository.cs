/*
 * Looks up virtual field handlers by object type name and field name. ExtendObjectTypeDefinitions
 * receives the whole dictionary of object type definitions so handlers can extend them, and the
 * two ResolveDependentFields overloads map one field or several fields to related dependent field
 * names.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IVirtualFieldHandlerRepository
    {
        void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions);

        IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName);

        IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, FieldName fieldName);

        IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, IEnumerable<FieldName> fields);
    }
}

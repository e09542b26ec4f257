/*
 * Gives a field handler access by field name to related fields: reading and writing values, and
 * reading definitions, display text, lock state and rights.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IDependentFields
    {
        T GetValue<T>(FieldName fieldName);

        void SetValue<T>(FieldName fieldName, T value);

        IFieldDefinition GetDefinition(FieldName fieldName);

        string GetDisplayValue(FieldName fieldName);

        bool IsLocked(FieldName fieldName);

        FieldRight GetRight(FieldName fieldName);
    }
}

/*
 * Declares the inputs for deriving a value: the data object, the source field name, its old value
 * and typed field values.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    public interface IValueDerivationContext
    {
        ICoreDataObject CoreDataObject { get; }

        FieldName SourceFieldName { get; }

        bool HasOldValue { get; }

        T GetOldValue<T>();

        T GetValue<T>(FieldName fieldName);
    }
}

/*
 * Virtual, dependent field handler that also exposes its field type, custom type and delegated
 * field's name.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IDelegatingFieldHandler : IVirtualFieldHandler, IDependentFieldHandler, IFieldHandler
    {
        FieldType FieldType { get; }

        CustomFieldType CustomFieldType { get; }

        FieldName DelegatedFieldName { get; }
    }
}

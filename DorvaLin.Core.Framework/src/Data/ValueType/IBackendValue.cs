/*
 * Untyped get and set of a value through its backend field definition.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    internal interface IBackendValue : IComplexValue
    {
        IFieldDefinition BackendFieldDefinition { get; }

        object Get();
        void Set(object value);
    }
}

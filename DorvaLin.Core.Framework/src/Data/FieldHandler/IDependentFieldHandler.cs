/*
 * Field handler that declares its dependencies; OnDependencyChanged says whether a field or
 * permissions changed and passes the value change details.
 */
namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IDependentFieldHandler : IFieldHandler
    {
        DependentDataReferences Dependencies { get; }

        void OnDependencyChanged(
            IFieldHandlerField field, DependentDataType changedDependencyType, ValueChangedEventArgs dependentFieldValueChangedEventArgs);
    }
}

/*
 * An object whose fields live in an observable dictionary keyed by FieldName, with get, typed get,
 * try-get, set and remove operations. IDataObject and IViewObject build on it.
 */
namespace LorleRix.DomainEntity
{
    using VelreRa.Collection;

    public interface IXrmObject : IReferableObject
    {
        ObservableDictionary<FieldName, object> Fields { get; }

        bool ContainsField(FieldName fieldName);

        void SetField(FieldName fieldName, object value);

        object GetField(FieldName fieldName);

        T GetField<T>(FieldName fieldName);

        bool TryGetField(FieldName fieldName, out object fieldValue);

        void RemoveField(FieldName fieldName);
    }
}

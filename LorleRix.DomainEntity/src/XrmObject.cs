/*
 * Keeps an object's values in an observable dictionary keyed by field name, and every accessor
 * reads or writes that dictionary. The GGUID is read from a field too, so equality and hashing
 * follow the field contents.
 */
using VelreRa.Collection;
using VelreRa.Util;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// An object of a CRM object type whose values are kept as named fields.
    /// </summary>
    public abstract class XrmObject : IXrmObject
    {
        public ObservableDictionary<FieldName, object> Fields { get; } = new ObservableDictionary<FieldName, object>();

        public ObjectTypeName ObjectTypeName { get; protected set; }

        public string GGUID => GetGguid();

        protected virtual string GetGguid()
        {
            // A missing GGUID field or a null value gives null; any other value becomes text
            // through ToString.
            return TryGetField(FieldNames.Gguid, out var gguid) ? gguid?.ToString() : null;
        }

        public bool ContainsField(FieldName fieldName)
        {
            return Fields.ContainsKey(fieldName);
        }

        public void SetField(FieldName fieldName, object value)
        {
            Fields[fieldName] = value;
        }

        public object GetField(FieldName fieldName)
        {
            // An absent field and a field set to null both give null, so callers cannot tell them
            // apart here.
            return TryGetField(fieldName, out var value) ? value : null;
        }

        public T GetField<T>(FieldName fieldName)
        {
            return GetField(fieldName).ConvertObjectValue<T>();
        }

        public bool TryGetField(FieldName fieldName, out object fieldValue)
        {
            return Fields.TryGetValue(fieldName, out fieldValue);
        }

        public void RemoveField(FieldName fieldName)
        {
            Fields.Remove(fieldName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Equal when type name and GGUID match. Two objects of one type without a GGUID are
            // equal. Changing the GGUID field changes equality and hash, so it must not change
            // while the object sits in a hashed set.
            return obj is XrmObject other && ObjectTypeName == other.ObjectTypeName && string.Equals(GGUID, other.GGUID);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 keeps equal type and GGUID hashes from cancelling in the XOR;
                // unchecked lets the product wrap on overflow.
                return ((ObjectTypeName != null ? ObjectTypeName.GetHashCode() : 0) * 397) ^ (GGUID != null ? GGUID.GetHashCode() : 0);
            }
        }
    }
}

/*
 * Presents an array field's stored list as a typed, editable list. Elements live in an
 * ArrayFieldValueList that the field's handler gets and sets, and they are kept in wrapped form.
 * Elements pass through DataObjectValueConverter with the field's definition on the way in and on
 * the way out. Every change goes through GetWriteList and then raises a value-changed notification
 * on the field without an old value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    internal abstract class ArrayValue : IComplexValue
    {
        protected ArrayValue()
        {
        }

        public abstract void CopyTo(IFieldHandlerField targetField);

        /// <summary>
        /// Example: for IArrayValue&lt;string&gt; the first generic argument, string, selects
        /// ArrayValue&lt;string&gt;. Default is returned only when the type is neither assignable
        /// to IArrayValue nor generic.
        /// </summary>
        public static TArrayValueType Create<TArrayValueType>(IFieldHandlerField field)
        {
            var typeInfo = typeof(TArrayValueType).GetTypeInfo();

            if (!typeof(IArrayValue).GetTypeInfo().IsAssignableFrom(typeInfo) && !typeInfo.IsGenericType)
            {
                return default(TArrayValueType);
            }

            var belongingValueUnwrappedType = typeInfo.GenericTypeArguments[0];

            // Activator calls the public constructor that takes the field. The cast throws if the
            // created type does not implement TArrayValueType.
            return (TArrayValueType)Activator.CreateInstance(typeof(ArrayValue<>).MakeGenericType(belongingValueUnwrappedType), field);
        }
    }

    internal class ArrayValue<TValueType> : ArrayValue, IArrayValue<TValueType>
    {
        private readonly IFieldHandlerField _field;

        /// <summary>
        /// The list is re-read on every call, and a field with no stored list counts as 0.
        /// </summary>
        public int Count => GetReadList().Count;

        public ArrayValue(IFieldHandlerField field)
        {
            _field = field;
        }

        public TValueType Get(int index)
        {
            // The index is checked by the underlying list, so an out-of-range index throws there.
            return UnwrapValue(GetReadList()[index]);
        }

        public void Set(int index, TValueType value)
        {
            GetWriteList()[index] = WrapValue(value);
            // The notification follows the write, so handlers see the new element.
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Add(TValueType value)
        {
            GetWriteList().Add(WrapValue(value));
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void AddRange(IEnumerable<TValueType> values)
        {
            // Like Add, values are stored through WrapValue.
            GetWriteList().AddRange(values.Select(value => WrapValue(value)));
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Replace(IEnumerable<TValueType> values)
        {
            GetWriteList().Clear();
            GetWriteList().AddRange(values.Select(value => WrapValue(value)));
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Insert(int index, TValueType value)
        {
            GetWriteList().Insert(index, WrapValue(value));
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Remove(int index)
        {
            GetWriteList().RemoveAt(index);
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Remove(TValueType value)
        {
            // Compares the value against each stored element in its unwrapped form.
            var writeList = GetWriteList();
            for (var i = 0; i < writeList.Count; i++)
            {
                // Comparison uses the unwrapped form and default equality. Only the first match is
                // removed.
                if (EqualityComparer<TValueType>.Default.Equals(UnwrapValue(writeList[i]), value))
                {
                    writeList.RemoveAt(i);
                    break;
                }
            }
            // The notification fires even when no element matched.
            _field.TriggerValueChangedWithoutOldValue();
        }

        public void Clear()
        {
            GetWriteList().Clear();
            _field.TriggerValueChangedWithoutOldValue();
        }

        public IEnumerator<TValueType> GetEnumerator()
        {
            return GetReadList().Select(UnwrapValue).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override void CopyTo(IFieldHandlerField targetField)
        {
            // Elements are handed over still in wrapped form and stored on the target field
            // through the target's own handler.
            var arrayFieldValueList = new ArrayFieldValueList(GetReadList());
            targetField.Handler.SetValue(targetField, arrayFieldValueList);
        }

        private ArrayFieldValueList GetReadList()
        {
            // A field with no stored list yields a fresh empty list that is not stored, so plain
            // reads never write to the field.
            var arrayFieldValueList = _field.Handler.GetValue<ArrayFieldValueList>(_field);
            if (arrayFieldValueList == null)
            {
                arrayFieldValueList = new ArrayFieldValueList();
            }

            return arrayFieldValueList;
        }

        private ArrayFieldValueList GetWriteList()
        {
            var readList = GetReadList();

            var databaseFieldHandler = _field.Handler as IDatabaseFieldHandler;

            bool isTracked;
            if (databaseFieldHandler != null &&
                _field.DataObject is SavingDataObject)
            {
                // For a database handler on a saving object, a field that is not yet dirty gets a
                // new list built from the current one, and the edit goes to that new list.
                isTracked = !databaseFieldHandler.IsDirty(_field);
                if (isTracked)
                {
                    readList = new ArrayFieldValueList(readList);
                }
            }
            else
            {
                // For any other handler or object, the list read is always stored back. This is
                // what attaches the fresh empty list when the first element is added to an empty
                // field.
                isTracked = true;
            }

            if (isTracked)
            {
                // Not reached for a field that is already dirty, whose stored list is edited in
                // place.
                _field.Handler.SetValue(_field, readList);
            }

            return readList;
        }

        private object WrapValue(TValueType value)
        {
            return DataObjectValueConverter.WrapValue(value, _field.Definition);
        }

        private TValueType UnwrapValue(object value)
        {
            return DataObjectValueConverter.UnwrapValue<TValueType>(value, _field.Definition);
        }

        public bool Equals(IArrayValue<TValueType> other)
        {
            var otherAsArrayValue = (ArrayValue<TValueType>) other;
            // The cast throws for another IArrayValue implementation. Elements are compared in
            // wrapped form with default equality.
            return GetReadList().SequenceEqual(otherAsArrayValue.GetReadList());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((IArrayValue<TValueType>) obj);
        }

        public override int GetHashCode()
        {
            return GetReadList()?.GetHashCode() ?? 0;
        }
    }
}

/*
 * Typed array value of a field with indexed get and set, adding, inserting, removing by index or
 * by value, replacing and clearing; it is enumerable and equatable to other arrays of the same
 * element type.
 */
namespace DorvaLin.Core.Framework.Data.ValueType
{
    /// <summary>
    /// Represents the complex array value of a data field.
    /// </summary>
    public interface IArrayValue<TValueType> : IArrayValue, System.IEquatable<IArrayValue<TValueType>>, System.Collections.Generic.IEnumerable<TValueType>
    {
        int Count { get; }

        TValueType Get(int index);
        void Set(int index, TValueType value);

        void Add(TValueType value);
        void AddRange(System.Collections.Generic.IEnumerable<TValueType> values);

        void Replace(System.Collections.Generic.IEnumerable<TValueType> values);

        void Insert(int index, TValueType value);

        /// <summary>
        /// Two Remove overloads, one by position and one by value; when the element type is int, a
        /// call with an int binds to this index overload.
        /// </summary>
        void Remove(int index);
        void Remove(TValueType value);

        void Clear();
    }
}

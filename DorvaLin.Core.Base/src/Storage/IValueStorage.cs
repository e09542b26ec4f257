using System.Collections.Generic;

namespace DorvaLin.Core.Base.Storage
{
    /// <summary>
    /// Describes the persistence service that stores values into the device.
    /// </summary>
    public interface IValueStorage
    {
        /// <summary>
        /// Gets the keys, of all stored values.
        /// </summary>
        IReadOnlyCollection<string> Keys { get; }

        /// <summary>
        /// Stores a string value under the passed in key if the value is not null. 
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        void StoreString(string key, string value);

        /// <summary>
        /// Stores a integer value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        void StoreInt(string key, int value);

        /// <summary>
        /// Stores a long value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        void StoreLong(string key, long value);

        /// <summary>
        /// Stores a boolean value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The value's value</param>
        void StoreBool(string key, bool value);

        /// <summary>
        /// Tries the get string value.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The output value.</param>
        /// <returns>True, if the key exists in the storage, otherwise false.</returns>
        bool TryGetString(string key, out string value);

        /// <summary>
        /// Tries the get integer.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The output value.</param>
        /// <returns>True, if the key exists in the storage, otherwise false.</returns>
        bool TryGetInt(string key, out int value);

        /// <summary>
        /// Tries the get long.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The output value.</param>
        /// <returns>True, if the key exists in the storage, otherwise false.</returns>
        bool TryGetLong(string key, out long value);

        /// <summary>
        /// Tries the get boolean.
        /// </summary>
        /// <param name="key">The value's key.</param>
        /// <param name="value">The output value.</param>
        /// <returns>True, if the key exists in the storage, otherwise false.</returns>
        bool TryGetBool(string key, out bool value);

        /// <summary>
        /// Deletes the value under the passed in key.
        /// </summary>
        /// <param name="key">The value's key.</param>
        void Delete(string key);

        /// <summary>
        /// Deletes the values under the passed in keys.
        /// </summary>
        /// <param name="keys">The values keys.</param>
        void Delete(IEnumerable<string> keys);
    }
}

/*
 * Reads, writes and deletes typed values in an IValueStorage, prefixing each key with an optional
 * section name. Read and Store pick the matching typed storage call by comparing typeof(T) against
 * string, int, long and bool in turn. Any other T throws ArgumentException before storage is
 * touched.
 */
using System;

using DorvaLin.Core.Base.Storage;

namespace DorvaLin.Core.Base.Setting
{
    internal class SettingStorage : ISettingStorage
    {
        private readonly IValueStorage _valueStorage;
        /// <summary>
        /// When this is null or empty, keys pass through without a prefix.
        /// </summary>
        private readonly string? _section;

        public SettingStorage(IValueStorage valueStorage, string? section = null)
        {
            _valueStorage = valueStorage;
            _section = section;
        }

        public T Read<T>(string key, T defaultValue)
        {
            var compoundKey = GetSectionPrefixedKey(key);

            if (typeof(T) == typeof(string))
            {
                // The cast goes through object because C# won't convert a concrete type straight
                // to T. It succeeds here since T was just checked. When storage has no value, the
                // caller's default comes back unchanged.
                return _valueStorage.TryGetString(compoundKey, out var value) ? (T)(object)value : defaultValue;
            }

            if (typeof(T) == typeof(int))
            {
                return _valueStorage.TryGetInt(compoundKey, out var value) ? (T)(object)value : defaultValue;
            }

            if (typeof(T) == typeof(long))
            {
                return _valueStorage.TryGetLong(compoundKey, out var value) ? (T)(object)value : defaultValue;
            }

            if (typeof(T) == typeof(bool))
            {
                return _valueStorage.TryGetBool(compoundKey, out var value) ? (T)(object)value : defaultValue;
            }

            // Nullable types also land here: typeof(int?) differs from typeof(int), so Read<int?>
            // throws.
            throw new ArgumentException($"Setting type {typeof(T).Name} is not supported.");
        }

        /// <summary>
        /// Stores string, int, long and bool; any other T throws ArgumentException, as in Read.
        /// </summary>
        public void Store<T>(string key, T value)
        {
            var compoundKey = GetSectionPrefixedKey(key);

            if (typeof(T) == typeof(string))
            {
                _valueStorage.StoreString(compoundKey, (string)(object)value);
                return;
            }

            if (typeof(T) == typeof(int))
            {
                _valueStorage.StoreInt(compoundKey, (int)(object)value);
                return;
            }

            if (typeof(T) == typeof(long))
            {
                _valueStorage.StoreLong(compoundKey, (long)(object)value);
                return;
            }

            if (typeof(T) == typeof(bool))
            {
                _valueStorage.StoreBool(compoundKey, (bool)(object)value);
                return;
            }

            throw new ArgumentException($"Setting type {typeof(T).Name} is not supported.");
        }

        public void Delete(string key)
        {
            // Only the prefixed key is deleted, so the same key in Global or another section is
            // left alone.
            _valueStorage.Delete(GetSectionPrefixedKey(key));
        }

        private string GetSectionPrefixedKey(string key)
        {
            // For example, section 'Mail' with key 'Sync' gives 'Mail_Sync', and with no section
            // the key is used as is.
            return string.IsNullOrEmpty(_section) ? key : $"{_section}_{key}";
        }
    }
}

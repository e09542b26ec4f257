/*
 * Stores one typed setting value under a string key in setting storage. The listed primitive types
 * are passed to storage directly, and every other type is stored as JSON text. Nothing is cached:
 * each read goes to storage and falls back to the configured default. Set the id with WithId
 * before use, because the key is built from the prefix and the id on every access.
 */
using System;
using Newtonsoft.Json;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Setting;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class Setting<TValueType> : ISetting<TValueType>
    {
        protected string Id;
        private TValueType _defaultValue;
        private readonly ISettingStorage _settingStorage;

        public Setting(ISettingStorage settingStorage)
        {
            _settingStorage = settingStorage;
        }

        /// <summary>
        /// Recomputed on each access, so a subclass prefix that depends on the session follows the
        /// current login.
        /// </summary>
        private string Key => CreateKeyPrefix() + Id;

        protected virtual string CreateKeyPrefix()
        {
            return "";
        }

        public virtual TValueType Value
        {
            get => ReadValueFromStorage();
            set
            {
                // The stored value is read back first, so writing an equal value neither writes to
                // storage nor raises SettingValueChanged.
                if (Equals(value, ReadValueFromStorage())) return;
                StoreValueToStorage(value);
                InvokeValueChanged();
            }
        }

        private void StoreValueToStorage(TValueType value)
        {
            if (!IsPrimitive(typeof(TValueType)))
            {
                StoreValueSerialized(value);
                return;
            }
            StorePrimitive(value);
        }

        private void StoreValueSerialized(TValueType value)
        {
            var serializedValue = JsonConvert.SerializeObject(value);
            _settingStorage.Store(Key, serializedValue);
        }

        private void StorePrimitive(TValueType value)
        {
            _settingStorage.Store(Key, value);
        }

        private TValueType ReadValueFromStorage()
        {
            if (!IsPrimitive(typeof(TValueType)))
            {
                return ReadSerializedValue();
            }

            return ReadPrimitiveValue();
        }

        private TValueType ReadSerializedValue()
        {
            // When no JSON is stored, the default is serialized and then deserialized, so callers
            // get a fresh copy and not the default instance itself.
            return (TValueType) JsonConvert.DeserializeObject(
                _settingStorage.Read<string>(Key, null) ??
                JsonConvert.SerializeObject(_defaultValue),
                typeof(TValueType));
        }

        private TValueType ReadPrimitiveValue()
        {
            return _settingStorage.Read(Key, _defaultValue);
        }

        /// <summary>
        /// Only these seven exact types count as primitive; enums, double, decimal and nullable
        /// types go through JSON.
        /// </summary>
        private bool IsPrimitive(Type t)
        {
            return t == typeof(string) || t == typeof(int) || t == typeof(byte) || t == typeof(short) ||
                   t == typeof(long) || t == typeof(float) || t == typeof(bool);
        }

        public event SettingValueChangedEventHandler SettingValueChanged;

        protected virtual void InvokeValueChanged()
        {
            SettingValueChanged?.Invoke();
        }
        
        /// <summary>
        /// Mutates this instance and returns it for chaining; calling it again replaces the key for
        /// later reads.
        /// </summary>
        public Setting<TValueType> WithId(string id)
        {
            Id = id;
            return this;
        }
        
        public Setting<TValueType> WithDefault(TValueType defaultValue)
        {
            _defaultValue = defaultValue;
            return this;
        }
    }
}

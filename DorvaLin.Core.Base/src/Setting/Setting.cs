/*
 * Wraps one storage key in a typed setting whose Value goes to storage on every get and set, with
 * no caching. Create picks how the value is kept: strings, ints, longs and bools as they are,
 * int-based enums as their int, and any other type as a JSON string. Storage is reached through a
 * function called on each access, so a setting can be built before its storage exists. Read and
 * write failures are logged and swallowed, and a failed read returns the default.
 */
using System;
using System.Reflection;
using VelreRa.Logging;
using Newtonsoft.Json;

namespace DorvaLin.Core.Base.Setting
{
    public abstract class Setting
    {
        protected static readonly ILogger Logger = LogManager.Get<Setting>();

        protected readonly Func<ISettingStorage> SettingStorageFunc;
        protected readonly string Key;

        public static Setting<TValueType> Create<TValueType>(ISettingStorage settingStorage, string key)
        {
            return Create<TValueType>(() => settingStorage, key);
        }

        /// <summary>
        /// Types must match exactly: an int? or a byte-based enum passes neither test and ends up
        /// stored as JSON.
        /// </summary>
        public static Setting<TValueType> Create<TValueType>(Func<ISettingStorage> settingStorageFunc, string key)
        {
            var valueType = typeof(TValueType);

            if (valueType == typeof(string)
                || valueType == typeof(int)
                || valueType == typeof(long)
                || valueType == typeof(bool))
            {
                return new PrimitiveSetting<TValueType>(settingStorageFunc, key);
            }

            if (valueType.GetTypeInfo().IsEnum && Enum.GetUnderlyingType(valueType) == typeof(int))
            {
                return new EnumSetting<TValueType>(settingStorageFunc, key);
            }

            return new SerializedSetting<TValueType>(settingStorageFunc, key);
        }

        /// <summary>
        /// private protected keeps subclassing inside this assembly, so outside code obtains
        /// settings only through Create.
        /// </summary>
        private protected Setting(Func<ISettingStorage> settingStorageFunc, string key)
        {
            SettingStorageFunc = settingStorageFunc;
            Key = key;
        }

        private sealed class PrimitiveSetting<TValueType> : Setting<TValueType>
        {
            public PrimitiveSetting(Func<ISettingStorage> settingStorageFunc, string key)
                : base(settingStorageFunc, key)
            {
            }

            protected override TValueType Read()
            {
                try
                {
                    // The default is passed as the storage's fallback value for this key.
                    return SettingStorageFunc().Read(Key, DefaultValue);
                }
                catch (Exception ex)
                {
                    // Any exception becomes a log entry and the default, so reading Value does not
                    // throw from here.
                    Logger.Error($"Failed reading setting {Key}.", ex);
                    return DefaultValue;
                }
            }

            protected override void Store(TValueType value)
            {
                try
                {
                    SettingStorageFunc().Store(Key, value);
                }
                catch (Exception ex)
                {
                    // A failed store is only logged; the caller gets no signal that the write did
                    // not happen.
                    Logger.Error($"Failed storing setting {Key}.", ex);
                }
            }
        }

        private sealed class EnumSetting<TValueType> : Setting<TValueType>
        {
            public EnumSetting(Func<ISettingStorage> settingStorageFunc, string key)
                : base(settingStorageFunc, key)
            {
            }

            protected override TValueType Read()
            {
                try
                {
                    // Boxing lets the enum be unboxed as its underlying int and the stored int be
                    // unboxed back as the enum; an int matching no member comes back as that
                    // number, unchecked.
                    return (TValueType) (object) SettingStorageFunc().Read(Key, (int) (object) DefaultValue);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed reading setting {Key}.", ex);
                    return DefaultValue;
                }
            }

            protected override void Store(TValueType value)
            {
                try
                {
                    SettingStorageFunc().Store(Key, (int) (object) value);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed storing setting {Key}.", ex);
                }
            }
        }

        private sealed class SerializedSetting<TValueType> : Setting<TValueType>
        {
            public SerializedSetting(Func<ISettingStorage> settingStorageFunc, string key)
                : base(settingStorageFunc, key)
            {
            }

            protected override TValueType Read()
            {
                try
                {
                    // When storage holds no string, the default is serialized and parsed again, so
                    // each read yields a fresh copy rather than the shared default instance; a
                    // null default round-trips through "null" to null.
                    return (TValueType)JsonConvert.DeserializeObject(
                        SettingStorageFunc().Read(Key, default(string)) ??
                        JsonConvert.SerializeObject(DefaultValue), typeof(TValueType));
                }
                catch (Exception ex)
                {
                    // Unparsable stored JSON falls back to a copy of the default, and if even that
                    // fails, to the type's default.
                    Logger.Error($"Failed deserializing setting {Key}.", ex);
                    try
                    {
                        return (TValueType)JsonConvert.DeserializeObject(
                            JsonConvert.SerializeObject(DefaultValue), typeof(TValueType));
                    }
                    catch (Exception ex2)
                    {
                        Logger.Error($"Failed deserializing default value for setting {Key}.", ex2);
                        return default;
                    }
                }
            }

            protected override void Store(TValueType value)
            {
                try
                {
                    // Serialization errors are caught below, so a value Json.NET cannot serialize
                    // is simply not stored.
                    var serializedValue = JsonConvert.SerializeObject(value);
                    SettingStorageFunc().Store(Key, serializedValue);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed serializing setting {Key}.", ex);
                }
            }
        }
    }

    public abstract class Setting<TValueType> : Setting, ISetting<TValueType>
    {
        /// <summary>
        /// Mutates this instance and returns it, so a default can be chained onto the declaration;
        /// a later call replaces it for all future reads.
        /// </summary>
        public Setting<TValueType> WithDefault(TValueType defaultValue)
        {
            DefaultValue = defaultValue;
            return this;
        }

        protected abstract TValueType Read();
        protected abstract void Store(TValueType value);

        /// <summary>
        /// Holds default(TValueType) until WithDefault is called.
        /// </summary>
        protected TValueType DefaultValue { get; private set; }

        public TValueType Value
        {
            get => Read();
            set => Store(value);
        }

        private protected Setting(Func<ISettingStorage> settingStorageFunc, string key)
            : base(settingStorageFunc, key)
        {
        }
    }
}

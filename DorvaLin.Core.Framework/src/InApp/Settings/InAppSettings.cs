/*
 * Builds a catalogue of typed settings from a backend schema, then reads, writes and deletes their
 * values through the backend, either per scope or as effective values. The constructor turns each
 * schema property with a recognised type and scope into a definition and drops the rest, so
 * name-checked calls reject those names. Reads go through two caches, one for effective values and
 * one per scope, and revalidate them by ETag. The cached copy is returned when the backend throws
 * NotModifiedException. Writes send a partial or full value set, drop that scope's cache and raise
 * ValueChanged for each affected name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity.Crafty.Settings;
using VelreRa.Util;
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.Framework.InApp.Settings
{
    internal class InAppSettings : IInAppSettings
    {
        /// <summary>
        /// Every read and write goes through this backend. Effective reads cast it to
        /// IMetadataBackend, and a failed cast is caught and wrapped like any other load failure.
        /// </summary>
        private readonly IBackend _backend;

        /// <summary>
        /// Filled once by the constructor and never changed afterwards. It holds only the
        /// properties that CreateDefinition accepted.
        /// </summary>
        private readonly InAppSettingDefinitionDictionary _definitions = new InAppSettingDefinitionDictionary();

        /// <summary>
        /// Holds the last value set fetched per scope, together with its ETag. Any write to a scope
        /// removes its entry, so the next read fetches that scope in full.
        /// </summary>
        private readonly Dictionary<InAppSettingScope, CraftyAppSettingValues> _cachedScopedValues
            = new Dictionary<InAppSettingScope, CraftyAppSettingValues>();


        /// <summary>
        /// Null until the first successful effective load. Its ETag is sent with each later load.
        /// </summary>
        private CraftyAppSettingValues _cachedEffectiveValues;

        public string InAppId { get; }

        /// <summary>
        /// Lists the defined names, not the names that currently have stored values.
        /// </summary>
        public IReadOnlyCollection<string> SettingNames => _definitions.Keys;

        public InAppSettings(IBackend backend, string inAppId, CraftyAppSettingSchema backendSchema)
        {
            _backend = backend;
            InAppId = inAppId;

            PopulateDefinitions(backendSchema);
        }

        private void PopulateDefinitions(CraftyAppSettingSchema backendSchema)
        {
            foreach (var prop in backendSchema.Properties)
            {
                var def = CreateDefinition(prop.Key, prop.Value);
                // A null definition means the type or scope was not recognised, and the property
                // is skipped without any error.
                if (def != null)
                    _definitions[prop.Key] = def;
            }
        }

        private IInAppSettingDefinition CreateDefinition(string settingName, CraftyAppSettingSchemaProperty backendSchemaProperty)
        {
            // The match ignores case, so "Integer" and "INTEGER" both map to Integer. A null Type
            // becomes null through ?. and falls to the discard arm, so no definition is created.
            var type = backendSchemaProperty.Type?.ToLowerInvariant() switch
            {
                "string" => InAppSettingValueType.String,
                "integer" => InAppSettingValueType.Integer,
                "float" => InAppSettingValueType.Float,
                "boolean" => InAppSettingValueType.Boolean,
                "color" => InAppSettingValueType.Color,

                _ => (InAppSettingValueType?)null,
            };

            if (type == null)
                return null;

            var scope = backendSchemaProperty.Scope switch
            {
                CraftyAppSettingScope.Global => InAppSettingScope.Global,
                CraftyAppSettingScope.User => InAppSettingScope.User,

                _ => (InAppSettingScope?)null,
            };

            if (scope == null)
                return null;


            // Title, Nullable and DefaultValue are passed through as they are. The default is only
            // converted when it is asked for.
            return new InAppSettingDefinition(settingName, type.Value, scope.Value,
                backendSchemaProperty.Title, backendSchemaProperty.Nullable, backendSchemaProperty.DefaultValue);
        }

        public IInAppSettingDefinition GetDefinition(string settingName)
        {
            // Unknown names, including schema properties dropped during population, throw rather
            // than return null.
            if (!_definitions.TryGetValue(settingName, out var definition))
                throw new InvalidInAppSettingException(settingName);

            return definition;
        }

        private void AssertValidSettingName(string settingName)
        {
            if (!_definitions.ContainsKey(settingName))
                throw new InvalidInAppSettingException(settingName);
        }

        public async Task<TValue> GetEffectiveValueAsync<TValue>(string settingName)
        {
            // The name is checked before any backend call, so an unknown name never reaches the
            // backend.
            AssertValidSettingName(settingName);

            var backendValues = await LoadEffectiveValuesAsync();

            // A defined name that is absent from the returned values yields default(TValue), such
            // as 0 for int or null for string, not the definition's default value.
            return GetFromBackendValue<TValue>(backendValues, settingName);
        }

        public async Task<TValue> GetValueForScopeAsync<TValue>(string settingName, InAppSettingScope scope)
        {
            AssertValidSettingName(settingName);

            var backendValues = await LoadScopedValuesAsync(scope);

            return GetFromBackendValue<TValue>(backendValues, settingName);
        }

        public async Task<IInAppSettingValueContainer> GetAllEffectiveValuesAsync()
        {
            var result = await LoadEffectiveValuesAsync();

            return new InAppSettingValueContainer(_definitions, result);
        }

        public async Task<IInAppSettingValueContainer> GetAllValuesForScopeAsync(InAppSettingScope scope)
        {
            var result = await LoadScopedValuesAsync(scope);
            return new InAppSettingValueContainer(_definitions, result);
        }

        public async Task SetValueForScopeAsync<TValue>(string settingName, InAppSettingScope scope, TValue value)
        {
            AssertValidSettingName(settingName);

            // Only this one property is sent. The extend call adds it to the stored values instead
            // of replacing them.
            var backendValues = ConstructEmptyBackendValues();

            SetToBackendValue(backendValues, settingName, value);

            await ExtendScopedValuesAsync(scope, backendValues, null);

            // The event is raised only after the backend write completes. If the write throws, no
            // event is raised.
            RaiseValueChanged(settingName, scope);
        }

        public async Task SetMultipleValuesForScopeAsync(Action<IInAppSettingValueConfigurator> valueConfigurator,
            InAppSettingScope scope, bool replace = false)
        {
            var configurator = new InAppSettingValueConfigurator(_definitions);
            // Each Set inside the callback checks its name, so an unknown name throws before
            // anything is sent.
            valueConfigurator(configurator);

            if (replace)
            {
                // Replace mode overwrites the whole scope with the configured values, so any
                // defined setting may have changed and an event is raised for every defined name.
                await SaveScopedValuesAsync(scope, configurator.BackendValues);

                foreach (var changedSetting in SettingNames)
                    RaiseValueChanged(changedSetting, scope);
            }
            else
            {
                await ExtendScopedValuesAsync(scope, configurator.BackendValues, null);

                // Extend mode raises events only for the names the callback set.
                foreach (var changedSetting in configurator.BackendValues.Properties.Keys)
                    RaiseValueChanged(changedSetting, scope);
            }
        }

        public async Task DeleteValueForScopeAsync(string settingName, InAppSettingScope scope)
        {
            AssertValidSettingName(settingName);

            var backendValues = ConstructEmptyBackendValues();

            // An empty value set combined with the one removed name deletes just that setting.
            await ExtendScopedValuesAsync(scope, backendValues, new[] { settingName });

            RaiseValueChanged(settingName, scope);
        }

        internal async Task<CraftyAppSettingValues> LoadEffectiveValuesAsync()
        {
            try
            {
                // On the first call the ETag is null, so the backend returns the full set.
                var eTag = _cachedEffectiveValues?.ETag;
                var values = await ((IMetadataBackend)_backend).GetEffectiveCraftyAppSettings(InAppId, eTag);
                _cachedEffectiveValues = values;
                return values;
            }
            catch (NotModifiedException)
            {
                // The backend reports that nothing changed, so the cached copy is still current.
                return _cachedEffectiveValues;
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped, including a failed IMetadataBackend cast.
                throw new InAppSettingsAccessException(ex);
            }
        }

        internal async Task<CraftyAppSettingValues> LoadScopedValuesAsync(InAppSettingScope scope)
        {
            // On a miss cachedValues stays null, so the first load of a scope sends no ETag.
            if (!_cachedScopedValues.TryGetValue(scope, out var cachedValues))
                cachedValues = null;

            try
            {
                var eTag = cachedValues?.ETag;
                var values = await _backend.GetCraftyAppSettings(InAppId, GetBackendScope(scope), eTag);

                // Overwrites any older entry for this scope along with its ETag.
                _cachedScopedValues[scope] = values;

                return values;
            }
            catch (NotModifiedException)
            {
                return cachedValues;
            }
            catch (Exception ex)
            {
                throw new InAppSettingsAccessException(ex);
            }
        }

        internal async Task SaveScopedValuesAsync(InAppSettingScope scope, CraftyAppSettingValues values)
        {
            try
            {
                var backendScope = GetBackendScope(scope);

                await _backend.SetCraftyAppSettings(InAppId, backendScope, values);

                // The cache is dropped only after a successful save. A failed save leaves the old
                // entry in place.
                _cachedScopedValues.Remove(scope);
            }
            catch (ForbiddenException)
            {
                // This catch comes before the general one, so a refused write surfaces as an
                // authorization error rather than an access error.
                throw new UnauthorizedInAppSettingChangeException();
            }
            catch (Exception ex)
            {
                throw new InAppSettingsAccessException(ex);
            }
        }

        internal async Task ExtendScopedValuesAsync(InAppSettingScope scope, CraftyAppSettingValues newValues, IReadOnlyCollection<string> removedSettingNames)
        {
            try
            {
                var backendScope = GetBackendScope(scope);

                // The set methods pass null for removedSettingNames, and only the delete path
                // passes names here.
                await _backend.ExtendCraftyAppSettings(InAppId, backendScope, newValues, removedSettingNames);

                _cachedScopedValues.Remove(scope);
            }
            catch (ForbiddenException)
            {
                throw new UnauthorizedInAppSettingChangeException();
            }
            catch (Exception ex)
            {
                throw new InAppSettingsAccessException(ex);
            }
        }

        private static CraftyAppSettingScope GetBackendScope(InAppSettingScope scope)
        {
            // The two enums map one to one. Any other value, such as a cast integer, throws, and
            // callers wrap that in InAppSettingsAccessException because the call sits inside their
            // try.
            return scope switch
            {
                InAppSettingScope.Global => CraftyAppSettingScope.Global,
                InAppSettingScope.User => CraftyAppSettingScope.User,

                _ => throw new ArgumentException($"Invalid scope {scope}")
            };
        }

        private static CraftyAppSettingValues ConstructEmptyBackendValues()
        {
            // Each write builds a fresh set tagged with ApiVersion "v1" before properties are
            // added.
            return new CraftyAppSettingValues
            {
                ApiVersion = "v1"
            };
        }

        private static TValue GetFromBackendValue<TValue>(CraftyAppSettingValues backendValues, string settingName)
        {
            // A missing name gives the type default instead of throwing. Callers have already
            // checked the name against the definitions.
            if (!backendValues.Properties.TryGetValue(settingName, out var rawValue))
                return default(TValue);

            return rawValue.ConvertObjectValue<TValue>();
        }

        private static void SetToBackendValue<TValue>(CraftyAppSettingValues backendValues, string settingName, TValue value)
        {
            // The value is stored as given, with no check against the definition's ValueType. A
            // repeated name overwrites the earlier value.
            backendValues.Properties[settingName] = value;
        }

        public event InAppSettingChangedEventHandler ValueChanged;
        /// <summary>
        /// With no subscribers, ?. skips the invocation.
        /// </summary>
        private void RaiseValueChanged(string settingName, InAppSettingScope scope)
            => ValueChanged?.Invoke(this, settingName, scope);

        private class InAppSettingDefinition : IInAppSettingDefinition
        {
            /// <summary>
            /// The raw schema default is kept unconverted and is converted again on each
            /// GetDefaultValue call, to whatever type the caller requests.
            /// </summary>
            private readonly object _defaultValue;

            public string Name { get; }

            public InAppSettingValueType ValueType { get; }

            public InAppSettingScope Scope { get; }

            public string Title { get; }

            public bool Nullable { get; }

            public InAppSettingDefinition(string name, InAppSettingValueType valueType, InAppSettingScope scope,
                string title, bool nullable, object defaultValue)
            {
                _defaultValue = defaultValue;

                Name = name;
                ValueType = valueType;
                Scope = scope;
                Title = title;
                Nullable = nullable;
            }

            public TValue GetDefaultValue<TValue>() => _defaultValue.ConvertObjectValue<TValue>();
        }

        /// <summary>
        /// A named subclass, so the nested container and configurator can require this exact
        /// dictionary type.
        /// </summary>
        private class InAppSettingDefinitionDictionary : Dictionary<string, IInAppSettingDefinition>
        { }

        /// <summary>
        /// Pairs the shared definitions with one fetched value set, so several reads can be made
        /// from a single backend load.
        /// </summary>
        private class InAppSettingValueContainer : IInAppSettingValueContainer
        {
            private readonly IDictionary<string, IInAppSettingDefinition> _definitions;
            private readonly CraftyAppSettingValues _backendValues;

            /// <summary>
            /// Lists the names present in the fetched values, which may be fewer than the defined
            /// names.
            /// </summary>
            public IEnumerable<string> SettingNames => _backendValues.Properties.Keys;

            public InAppSettingValueContainer(InAppSettingDefinitionDictionary definitions,
                CraftyAppSettingValues backendValues)
            {
                _definitions = definitions;
                _backendValues = backendValues;
            }

            public TValue Get<TValue>(string settingName)
            {
                // Unknown names throw. A defined name with no stored value returns
                // default(TValue).
                if (!_definitions.ContainsKey(settingName))
                    throw new InvalidInAppSettingException(settingName);

                return GetFromBackendValue<TValue>(_backendValues, settingName);
            }
        }

        /// <summary>
        /// Collects values for SetMultipleValuesForScopeAsync, checking each name against the
        /// definitions as it is set.
        /// </summary>
        private class InAppSettingValueConfigurator : IInAppSettingValueConfigurator
        {
            private readonly InAppSettingDefinitionDictionary _definitions;

            /// <summary>
            /// Each configurator starts from its own empty value set, so values are never shared
            /// between calls.
            /// </summary>
            public CraftyAppSettingValues BackendValues { get; } = ConstructEmptyBackendValues();

            public InAppSettingValueConfigurator(InAppSettingDefinitionDictionary definitions)
            {
                _definitions = definitions;
            }

            public IInAppSettingValueConfigurator Set<TValue>(string settingName, TValue value)
            {
                if (!_definitions.ContainsKey(settingName))
                    throw new InvalidInAppSettingException(settingName);

                SetToBackendValue(BackendValues, settingName, value);

                // Returning the configurator lets calls be chained. Setting the same name twice
                // keeps the last value.
                return this;
            }
        }
    }
}

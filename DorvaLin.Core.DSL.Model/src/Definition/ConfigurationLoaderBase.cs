/*
 * Builds a configuration object of type T from the Configuration JSON of at most one bundle.
 * LoadGeneric picks the single non-null Configuration object. LoadConfiguration then creates a new
 * T, and PopulateValues sets each property marked with ConfigurationDefinitionPropertyAttribute
 * from the JSON value under the attribute's Key, read as a nullable bool. Anything absent keeps
 * the value new T() gave it. More than one configuration, or a failure on one property, is logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class ConfigurationLoaderBase<T> where T : IConfigurationDefinition, new()
    {
        private static readonly ILogger Logger = LogManager.Get<ConfigurationLoader>();

        /// <summary>
        /// Pairs a property of T with its ConfigurationDefinitionPropertyAttribute, which is null
        /// when the property has none; such properties are filtered out in LoadConfiguration.
        /// </summary>
        private sealed class ConfigurationDefinitionPropertyDescription
        {
            public PropertyInfo ConfigurationProperty { get; }
            public ConfigurationDefinitionPropertyAttribute PropertyAttribute { get; }

            public ConfigurationDefinitionPropertyDescription(PropertyInfo configurationProperty)
            {
                ConfigurationProperty = configurationProperty;
                PropertyAttribute = ConfigurationProperty.GetCustomAttribute<ConfigurationDefinitionPropertyAttribute>();
            }
        }

        public T LoadGeneric(IList<CraftyAppsJson> definitionsJsonArrayList)
        {
            // Null bundles and bundles without a Configuration are both dropped, so [null,
            // {Configuration: {...}}, {Configuration: null}] leaves exactly one object.
            IEnumerable<JObject> configurationObjects = definitionsJsonArrayList
                .Select(appsJson => appsJson?.Configuration)
                .Where(configuration => configuration != null);

            try
            {
                // SingleOrDefault yields null for zero objects, which produces an all-default T,
                // and throws InvalidOperationException for two or more, which is handled below.
                return ConfigurationLoaderBase<T>.LoadConfiguration(configurationObjects.SingleOrDefault());
            }
            catch (InvalidOperationException)
            {
                ConfigurationLoaderBase<T>.Logger.Error("Got multiple server configurations. There should only be a single one from the server");
                return new T();
            }
        }

        private static T LoadConfiguration(JObject configurationObject)
        {
            var configurationDefinitionProperties = typeof(T).GetRuntimeProperties()
                .Select(property => new ConfigurationDefinitionPropertyDescription(property)).Where(description => description.PropertyAttribute != null);

            var configuration = new T();

            ConfigurationLoaderBase<T>.PopulateValues(configurationObject, configurationDefinitionProperties, configuration);

            return configuration;
        }

        private static void PopulateValues(JObject configurationObject, IEnumerable<ConfigurationDefinitionPropertyDescription> configurationDefinitionPropertyDescriptions,
            T configuration)
        {
            foreach (var configurationDefinitionPropertyDescription in configurationDefinitionPropertyDescriptions)
            {
                try
                {
                    string key = configurationDefinitionPropertyDescription.PropertyAttribute.Key;
                    // A missing key or a null configuration object yields null, and the property
                    // is left alone. A value that cannot be read as bool throws, and so does
                    // SetValue on a property that is not bool or bool?; both are caught below so
                    // the remaining properties are still set.
                    var value = configurationObject?[key]?.Value<bool?>();

                    if (value != null)
                    {
                        configurationDefinitionPropertyDescription.ConfigurationProperty.SetValue(configuration, value);
                    }
                }
                catch (Exception exception)
                {
                    ConfigurationLoaderBase<T>.Logger.Error("Exception while populating a configurations value", exception);
                }
            }
        }
    }
}

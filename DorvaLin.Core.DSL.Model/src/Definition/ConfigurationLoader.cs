/*
 * Builds one configuration definition from a set of app JSON documents: the generic base load
 * fills the flags, then three extra values are taken from a configuration section only when
 * exactly one app supplies such a section.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads the server configuration: the flags marked on ConfigurationDefinition, and
    /// "scriptingMassDataLimit", "businessProfileBaseUrl" and "onlineHelpUrl" of the single
    /// configuration section.
    /// </summary>
    public class ConfigurationLoader : ConfigurationLoaderBase<ConfigurationDefinition>, ISingleDefinitionFromAppsLoader<IConfigurationDefinition>
    {
        public IConfigurationDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons)
        {
            // Materialises the sequence once, so the base load and the section scan below work on
            // the same items.
            var appsJsons = craftyAppsJsons.ToList();
            var configuration = LoadGeneric(appsJsons);
            // Null apps and apps without a configuration section are skipped.
            var configurationJsons = appsJsons.Select(appsJson => appsJson?.Configuration).Where(json => json != null).ToList();
            // With zero, two or more sections, the three values are left as LoadGeneric returned
            // them.
            if (configurationJsons.Count == 1)
            {
                // Nullable read, so a missing key gives null rather than zero.
                configuration.ScriptingMassDataLimit = configurationJsons[0].Value<int?>("scriptingMassDataLimit");
                configuration.BusinessProfileBaseUrl = configurationJsons[0].Value<string>("businessProfileBaseUrl");
                configuration.OnlineHelpUrl = configurationJsons[0].Value<string>("onlineHelpUrl");
            }

            return configuration;
        }
    }
}

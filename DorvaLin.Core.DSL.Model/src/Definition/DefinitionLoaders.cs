/*
 * Holds one loader for each kind of definition so callers can fetch them all from a single object.
 * Four loaders, for in-app, object type, command and intent definitions, use the single and
 * multiple loader interfaces. The other six take apps JSON documents and yield one definition
 * each, except the custom widget loader, which yields many. The set is fixed once it is built.
 */
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Scripting;
using CustomWidgetDefinition = DorvaLin.Core.DSL.Model.Widget.Custom.CustomWidgetDefinition;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class DefinitionLoaders
    {
        public ISingleDefinitionLoader<InAppDefinition> InAppLoader { get; }

        public IMultipleDefinitionsLoader<ObjectTypeDefinition> ObjectTypeLoader { get; }

        public IMultipleDefinitionsLoader<CommandDefinition> CommandLoader { get; }

        public IMultipleDefinitionsLoader<IntentDefinition> IntentLoader { get; }

        //app definitions:
        public ISingleDefinitionFromAppsLoader<AppNetworkDefinition> AppNetworkLoader { get; }

        public ISingleDefinitionFromAppsLoader<GlobalScriptingDefinition> GlobalScriptingLoader { get; }

        /// <summary>
        /// Unlike the other apps JSON loaders, this one returns a sequence rather than a single
        /// definition.
        /// </summary>
        public IMultipleDefinitionsFromAppsLoader<CustomWidgetDefinition> CustomWidgetLoader { get; }

        public ISingleDefinitionFromAppsLoader<IConfigurationDefinition> ConfigurationLoader { get; }

        public ISingleDefinitionFromAppsLoader<ICustomizationDefinition> CustomizationLoader { get; }

        public ISingleDefinitionFromAppsLoader<WebApiDefinition> WebApiLoader { get; }

        /// <summary>
        /// Only code in this assembly, such as DefinitionLoaderFactory, can build an instance;
        /// arguments are stored as given, without null checks.
        /// </summary>
        internal DefinitionLoaders(
            ISingleDefinitionLoader<InAppDefinition> inAppLoader,
            IMultipleDefinitionsLoader<ObjectTypeDefinition> objectTypeLoader,
            IMultipleDefinitionsLoader<CommandDefinition> commandLoader,
            IMultipleDefinitionsLoader<IntentDefinition> intentLoader,
            ISingleDefinitionFromAppsLoader<AppNetworkDefinition> appNetworkLoader,
            ISingleDefinitionFromAppsLoader<GlobalScriptingDefinition> globalScriptingLoader,
            IMultipleDefinitionsFromAppsLoader<CustomWidgetDefinition> customWidgetLoader,
            ISingleDefinitionFromAppsLoader<IConfigurationDefinition> configurationLoader,
            ISingleDefinitionFromAppsLoader<ICustomizationDefinition> customizationLoader,
            ISingleDefinitionFromAppsLoader<WebApiDefinition> webApiLoader)
        {
            InAppLoader = inAppLoader;
            ObjectTypeLoader = objectTypeLoader;
            CommandLoader = commandLoader;
            IntentLoader = intentLoader;
            AppNetworkLoader = appNetworkLoader;
            GlobalScriptingLoader = globalScriptingLoader;
            CustomWidgetLoader = customWidgetLoader;
            ConfigurationLoader = configurationLoader;
            CustomizationLoader = customizationLoader;
            WebApiLoader = webApiLoader;
        }
    }
}

/*
 * Keeps the current definitions and shares them out. The constructor takes the per-area
 * repositories, and Set passes each area of a CraftyDefinitions to its repository while keeping
 * app network, configuration, customization, web API and version as plain properties. Nothing is
 * readable in a useful way until Set has run, and each call replaces every area with the new
 * definitions.
 */
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// Hands each area of the parsed definitions to its repository and keeps the rest.
    /// </summary>
    public class DefinitionRepository : IDefinitionRepository
    {
        public IInAppDefinitionRepository InApps { get; }
        public IObjectTypeDefinitionRepository ObjectTypes { get; }
        public ICommandDefinitionRepository Commands { get; }
        public IIntentDefinitionRepository Intents { get; }
        public IScriptingDefinitionRepository Scripting { get; }
        public ICustomWidgetDefinitionRepository CustomWidgets { get; }
        /// <summary>
        /// The plain definition properties have private setters, so only Set can change them. They
        /// stay null until the first Set.
        /// </summary>
        public AppNetworkDefinition AppNetwork { get; private set; }
        public IConfigurationDefinition Configuration { get; private set; }
        public ICustomizationDefinition Customization { get; private set; }
        public WebApiDefinition WebApi { get; private set; }
        public CraftyAppsVersion Version { get; private set; }

        /// <summary>
        /// The repositories are supplied from outside and held for the whole lifetime of this
        /// object. Set refills them but never replaces them.
        /// </summary>
        public DefinitionRepository(IInAppDefinitionRepository inApps, IObjectTypeDefinitionRepository objectTypes,
            ICommandDefinitionRepository commands, IIntentDefinitionRepository intents,
            IScriptingDefinitionRepository scripting, ICustomWidgetDefinitionRepository customWidgets)
        {
            InApps = inApps;
            ObjectTypes = objectTypes;
            Commands = commands;
            Intents = intents;
            Scripting = scripting;
            CustomWidgets = customWidgets;
        }

        public void Set(CraftyDefinitions craftyDefinitions)
        {
            // The ETag is stored together with the apps, so the apps and the tag that identifies
            // them are always replaced as a pair.
            InApps.SetAppDefinitions(craftyDefinitions.ETag, craftyDefinitions.InApps);
            // Only the values of the object type map are passed on; its keys are not used here.
            ObjectTypes.SetDefinitions(craftyDefinitions.ObjectTypeDefinitions.Values);
            Commands.SetDefinitions(craftyDefinitions.Commands);
            Intents.SetDefinitions(craftyDefinitions.Intents);
            Scripting.SetGlobalDefinition(craftyDefinitions.Scripting);
            CustomWidgets.SetDefinitions(craftyDefinitions.CustomWidgets);
            // These are plain reference assignments, so a null area in the new definitions clears
            // the one kept before.
            AppNetwork = craftyDefinitions.AppNetwork;
            Configuration = craftyDefinitions.Configuration;
            Customization = craftyDefinitions.Customization;
            WebApi = craftyDefinitions.WebApi;
            Version = craftyDefinitions.Version;
        }
    }
}

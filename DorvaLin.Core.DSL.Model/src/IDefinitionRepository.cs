/*
 * Gathers all loaded definitions in one place: repositories for apps, object types, commands,
 * intents, scripting and custom widgets, plus the app network, configuration, customization, web
 * API and version. Set takes a whole CraftyDefinitions in one call, not one part at a time.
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
    public interface IDefinitionRepository
    {
        IInAppDefinitionRepository InApps { get; }
        IObjectTypeDefinitionRepository ObjectTypes { get; }
        ICommandDefinitionRepository Commands { get; }
        IIntentDefinitionRepository Intents { get; }
        IScriptingDefinitionRepository Scripting { get; }
        ICustomWidgetDefinitionRepository CustomWidgets { get; }
        AppNetworkDefinition AppNetwork { get; }
        IConfigurationDefinition Configuration { get; }
        ICustomizationDefinition Customization { get; }
        WebApiDefinition WebApi { get; }
        CraftyAppsVersion Version { get; }

        void Set(CraftyDefinitions craftyDefinitions);
    }
}

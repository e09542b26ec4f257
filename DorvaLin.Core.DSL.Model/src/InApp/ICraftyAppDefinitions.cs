/*
 * Everything loaded for the apps in one place. In-apps, commands and intents are mutable
 * dictionaries keyed by string id, and custom widgets sit in a read-only dictionary. It also holds
 * app-wide configuration, customization, web API, app network, global scripting and the apps
 * version.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.InApp.Network;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.InApp
{
    public interface ICraftyAppDefinitions
    {
        IDictionary<string, InAppDefinition> InApps { get; }

        IDictionary<string, CommandDefinition> Commands { get; }

        IDictionary<string, IntentDefinition> Intents { get; }

        /// <summary>
        /// Unlike InApps, Commands and Intents, this map is read-only through the interface, so
        /// holders of ICraftyAppDefinitions cannot add or replace custom widgets.
        /// </summary>
        IReadOnlyDictionary<string, CustomWidgetDefinition> CustomWidgets { get; }

        IConfigurationDefinition Configuration { get; }

        ICustomizationDefinition Customization { get; }

        WebApiDefinition WebApi { get; }

        AppNetworkDefinition AppNetwork { get; }

        CraftyAppsVersion Version { get; }

        GlobalScriptingDefinition Scripting { get; }
    }
}

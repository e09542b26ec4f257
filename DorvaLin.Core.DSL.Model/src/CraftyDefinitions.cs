using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// Everything parsed from the app definitions of one server version, plus the object types and
    /// icons they reference.
    /// </summary>
    public class CraftyDefinitions : ICraftyAppDefinitions, ICraftyObjectTypeDefinitions
    {
        /// <summary>
        /// The ETags of the parsed documents, joined.
        /// </summary>
        internal string ETag { get; set; }

        public IDictionary<string, InAppDefinition> InApps { get; internal set; }

        public IDictionary<string, CommandDefinition> Commands { get; internal set; }

        public IDictionary<string, IntentDefinition> Intents { get; internal set; }

        public IReadOnlyDictionary<string, CustomWidgetDefinition> CustomWidgets { get; internal set; }

        public IConfigurationDefinition Configuration { get; internal set; }

        public ICustomizationDefinition Customization { get; internal set; }

        public WebApiDefinition WebApi { get; internal set; }

        public AppNetworkDefinition AppNetwork { get; internal set; }

        public CraftyAppsVersion Version { get; internal set; }

        public GlobalScriptingDefinition Scripting { get; internal set; }

        public IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> ObjectTypeDefinitions { get; internal set; }

        public IReadOnlyCollection<ObjectType> ReferencedObjectTypes { get; internal set; }

        /// <summary>
        /// The icons of the apps, commands and object types, for download.
        /// </summary>
        public IReadOnlyCollection<CrossCraftyIcon> ReferencedIcons { get; internal set; }
    }
}

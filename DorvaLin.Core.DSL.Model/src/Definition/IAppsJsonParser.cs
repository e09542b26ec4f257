/*
 * Contract for parsing a list of apps JSON documents in one call. Out parameters return in-app
 * definitions and commands keyed by string, and object type definitions keyed by ObjectType. They
 * also return single network, scripting, configuration and customization definitions built from
 * the whole list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IAppsJsonParser
    {
        #region Public Methods

        void Parse(IList<AppsJson> definitionsJsonArrayList, out IDictionary<string, InAppDefinition> inApps,
            out IDictionary<ObjectType, ObjectTypeDefinition> objectTypes,
            out IDictionary<string, BaseCommandDefinition> commands,
            out AppNetworkDefinition appNetworkDefinition, out ScriptingDefinition scriptingDefinition,
            out IConfigurationDefinition configurationDefinition, out ICustomizationDefinition customizationDefinition);

        #endregion
    }
}

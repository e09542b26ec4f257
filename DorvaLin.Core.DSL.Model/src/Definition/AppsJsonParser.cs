/*
 * Turns a list of app JSON bundles into in-app, object type and command dictionaries, plus four
 * definitions that each read the whole list. Parse flattens the Apps tokens of every bundle, drops
 * null tokens, and passes each remaining token to three per-app loaders in turn. The network,
 * scripting, configuration and customization loaders then each read the complete list. The loaders
 * come from the factory at the start of each Parse and live in instance fields only for that call.
 * Any failure in between surfaces as a DslParseException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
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
    public sealed class AppsJsonParser : IAppsJsonParser
    {
        private readonly ILoaderFactory _loaderFactory;

        private ICommandLoader _commandLoader;
        private IObjectTypeLoader _objectTypeLoader;
        private IInAppLoader _inAppLoader;
        private IAppNetworkLoader _appNetworkLoader;
        private IScriptingLoader _scriptingLoader;
        private IConfigurationLoader _configurationLoader;
        private ICustomizationLoader _customizationLoader;

        public AppsJsonParser(ILoaderFactory loaderFactory)
        {
            _loaderFactory = loaderFactory;
        }

        public void Parse(IList<AppsJson> definitionsJsonArrayList, out IDictionary<string, InAppDefinition> inApps, out IDictionary<ObjectType, ObjectTypeDefinition> objectTypes,
            out IDictionary<string, BaseCommandDefinition> commands, out AppNetworkDefinition appNetworkDefinition, out ScriptingDefinition scriptingDefinition, 
            out IConfigurationDefinition configurationDefinition, out ICustomizationDefinition customizationDefinition)
        {
            inApps = new Dictionary<string, InAppDefinition>();
            objectTypes = new Dictionary<ObjectType, ObjectTypeDefinition>();
            commands = new Dictionary<string, BaseCommandDefinition>();

            // The query is deferred, so the Apps entries are only read in the foreach below,
            // inside the try, where errors raised while reading them get wrapped as well.
            var jsonAppDefinitions = definitionsJsonArrayList.SelectMany(definitions => definitions.Apps)
                .Where(jsonAppDefinition => jsonAppDefinition != null);

            try
            {
                // Must run before the loop, because the Load helpers and the four calls after the
                // loop dereference the loader fields this fills.
                SetUpLoaders();

                foreach (var jsonAppDefinition in jsonAppDefinitions)
                {
                    // For each token the order is in-app, then object types, then commands, each
                    // writing into its own output dictionary, so results from all bundles
                    // accumulate in the same three dictionaries.
                    LoadAppDefinition(jsonAppDefinition, inApps);
                    LoadObjectTypes(jsonAppDefinition, objectTypes);
                    LoadCommands(jsonAppDefinition, commands);
                }

                // These four loaders take the whole list rather than single app tokens, and run
                // once after every app token has been processed.
                appNetworkDefinition = _appNetworkLoader.LoadAppNetwork(definitionsJsonArrayList);
                scriptingDefinition = _scriptingLoader.Load(definitionsJsonArrayList);
                configurationDefinition = _configurationLoader.Load(definitionsJsonArrayList);
                customizationDefinition = _customizationLoader.Load(definitionsJsonArrayList);
            }
            catch (Exception exception)
            {
                // Any exception from a loader or from reading the input is rethrown as
                // DslParseException with the original passed in, so callers see one exception
                // type.
                throw new DslParseException(exception);
            }
            finally
            {
                // Runs after success and after failure alike.
                ResetLoaders();
            }
        }

        private void ResetLoaders()
        {
            _inAppLoader = null;
            _objectTypeLoader = null;
            _commandLoader = null;
            _appNetworkLoader = null;
            _scriptingLoader = null;
            _customizationLoader = null;
        }

        private void SetUpLoaders()
        {
            _loaderFactory.CreateLoaders(out _inAppLoader, out _objectTypeLoader, out _commandLoader, out _appNetworkLoader, out _scriptingLoader,
                out _configurationLoader, out _customizationLoader);
        }

        private void LoadAppDefinition(JToken jsonAppDefinition, IDictionary<string, InAppDefinition> inApps)
        {
            var inAppDefinition = _inAppLoader.LoadInApp(jsonAppDefinition);

            if (inAppDefinition != null)
            {
                // Uses indexer assignment rather than Add, so a later app whose Id is already
                // present replaces the earlier one instead of throwing; a null result from the
                // loader is skipped.
                inApps[inAppDefinition.Id] = inAppDefinition;
            }
        }

        private void LoadObjectTypes(JToken jsonAppDefinition, IDictionary<ObjectType, ObjectTypeDefinition> objectTypes)
        {
            objectTypes.AddMany(_objectTypeLoader.LoadObjectTypes(jsonAppDefinition));
        }

        private void LoadCommands(JToken jsonAppDefinition, IDictionary<string, BaseCommandDefinition> commands)
        {
            commands.AddMany(_commandLoader.LoadCommands(jsonAppDefinition));
        }
    }
}

/*
 * Turns the "commands" array of one app definition into CommandDefinition objects. Because of
 * yield, nothing is read until the result is enumerated. Each command carries the app's own id
 * next to its command id. Labels become TranslationProperty values, the icon becomes a command
 * icon tied to the app, and parameters become a name-to-value dictionary. An app without a
 * commands array yields nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads the "commands" of an app:
    /// <code>{ "id": "app.save", "label": "$Save", "inGroupLabel": "...", "description": "...", "style": "icon",
    /// "icon": "save", "iconHash": "...", "delegate": "...", "hasCustomOverride": false, "isGroup": false,
    /// "contributionPointId": "...", "parameters": { "name": value } }</code>
    /// Entries without an id are skipped.
    /// </summary>
    public class CommandLoader : IMultipleDefinitionsLoader<CommandDefinition>
    {
        public IEnumerable<CommandDefinition> Load(JToken jsonAppDefinition)
        {
            // The app id is read once and attached to every command and command icon of this app;
            // a missing id gives null.
            var inAppId = jsonAppDefinition.Value<string>("id");
            var commandsJson = jsonAppDefinition.Value<JArray>("commands");
            if (commandsJson == null)
            {
                yield break;
            }

            // OfType skips array entries that are not JSON objects, such as strings or nulls,
            // without an error.
            foreach (var commandJson in commandsJson.OfType<JObject>())
            {
                var id = commandJson.Value<string>("id");
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                // When the style converter returns null, GetValueOrDefault gives the enum's
                // default style. A missing isGroup becomes false, while a missing
                // hasCustomOverride stays null.
                var command = new CommandDefinition(inAppId, id)
                {
                    Style = CommandStyleConverter.FromString(commandJson.Value<string>("style")).GetValueOrDefault(),
                    Delegate = commandJson.Value<string>("delegate"),
                    HasCustomOverride = commandJson.Value<bool?>("hasCustomOverride"),
                    IsGroup = commandJson.Value<bool?>("isGroup") ?? false,
                    ContributionPointId = commandJson.Value<string>("contributionPointId"),
                    Parameters = LoadParameters(commandJson.Value<JObject>("parameters"))
                };
                // Only keys present with a non-null value set a translation, so absent texts leave
                // these properties at their initial value.
                SetTranslation(commandJson, "label", value => command.Label = value);
                SetTranslation(commandJson, "inGroupLabel", value => command.InGroupLabel = value);
                SetTranslation(commandJson, "description", value => command.Description = value);

                var icon = commandJson.Value<string>("icon");
                // The icon hash is read only when an icon name is given, so a hash alone creates
                // no icon.
                if (!string.IsNullOrEmpty(icon))
                {
                    command.Icon = CrossCraftyIcon.CreateCommandIcon(commandJson.Value<string>("iconHash"), inAppId, icon);
                }

                yield return command;
            }
        }

        private static void SetTranslation(JObject commandJson, string key, System.Action<TranslationProperty> setter)
        {
            var value = commandJson.Value<string>(key);
            if (value != null)
            {
                setter(new TranslationProperty(value));
            }
        }

        /// <summary>
        /// Plain JSON values become their .NET value; objects and arrays stay JSON.
        /// </summary>
        private static CommandParametersDefinition LoadParameters(JObject parametersJson)
        {
            if (parametersJson == null)
            {
                return null;
            }

            // Example: {"count": 3, "filter": {"a": 1}, "x": null} gives count as the Int64 value
            // 3, filter as its JObject, and x as null.
            return new CommandParametersDefinition(parametersJson.Properties().ToDictionary(
                parameter => parameter.Name,
                parameter => parameter.Value is JValue value ? value.Value : (object) parameter.Value));
        }
    }
}

/*
 * Turns the widget definition arrays of several apps JSON documents into custom widget
 * definitions. Load collects each document's WidgetDefinitions array and chains one LoadWidgets
 * sequence per array with Concat. LoadWidgets hands each JSON object to LoadWidget, which either
 * builds a definition or returns null so the entry is dropped. Widget parsing is deferred until
 * the result is enumerated, and it runs again on every further enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class CustomWidgetLoader :
        IMultipleDefinitionsFromAppsLoader<Widget.Custom.CustomWidgetDefinition>
    {
        public IEnumerable<Widget.Custom.CustomWidgetDefinition> Load(
            IEnumerable<CraftyAppsJson> appsJsons)
        {
            // The ?. lets a null entry in appsJsons yield null instead of throwing.
            IEnumerable<JArray> customWidgetArrays =
                appsJsons.Select(appsJson => appsJson?.WidgetDefinitions).NotNull();

            IEnumerable<Widget.Custom.CustomWidgetDefinition> customWidgets =
                Enumerable.Empty<Widget.Custom.CustomWidgetDefinition>();

            foreach (JArray customWidgetArray in customWidgetArrays)
            {
                // Concat only chains the sequences, so the returned value stays unevaluated; with
                // no arrays it is empty.
                customWidgets = customWidgets.Concat(LoadWidgets(customWidgetArray));
            }
            return customWidgets;
        }

        private IEnumerable<Widget.Custom.CustomWidgetDefinition> LoadWidgets(
            JArray customWidgetArray)
        {
            foreach (JToken jToken in customWidgetArray)
            {
                // Entries that are not JSON objects, such as strings or nested arrays, are skipped
                // without error.
                if (!(jToken is JObject customWidgetObject))
                {
                    continue;
                }
                Widget.Custom.CustomWidgetDefinition customWidget = LoadWidget(customWidgetObject);
                if (customWidget != null)
                {
                    yield return customWidget;
                }
            }
        }

        private Widget.Custom.CustomWidgetDefinition LoadWidget(JToken customWidgetObject)
        {
            var identifier = customWidgetObject["id"]?.Value<string>();
            // A widget without a non-empty id is dropped by returning null, which LoadWidgets
            // filters out.
            if (string.IsNullOrEmpty(identifier))
            {
                return null;
            }

            string hashValue = null;
            var propertyDefinitions = new List<Widget.Custom.CustomWidgetPropertyDefinition>();

            var propertyDefinitionsArray = customWidgetObject["propertyDefinitions"] as JArray;
            if (propertyDefinitionsArray != null)
            {
                foreach (JToken propertyDefinitionToken in propertyDefinitionsArray)
                {
                    var propertyDefinitionsObject = propertyDefinitionToken as JObject;
                    if (propertyDefinitionsObject == null)
                    {
                        continue;
                    }
                    string name = propertyDefinitionsObject["name"]?.Value<string>();
                    string type = propertyDefinitionsObject["type"]?.Value<string>();
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
                    {
                        continue;
                    }
                    // The ETag-typed contentPackageHash entry is not a real property: its value
                    // becomes the widget's hash and it is left out of the list; if several appear,
                    // the last one wins.
                    if (name == "contentPackageHash" && type == "ETag")
                    {
                        hashValue = propertyDefinitionsObject["value"]?.Value<string>();
                        continue;
                    }

                    // A missing or null collection flag counts as false.
                    bool collection =
                        propertyDefinitionsObject
                            .Value<bool?>("collection")
                            .GetValueOrDefault();
                    var propertyDefinition =
                        new Widget.Custom.CustomWidgetPropertyDefinition(name, type, collection);
                    propertyDefinitions.Add(propertyDefinition);
                }
            }

            // Example: id w1 with entries {contentPackageHash, ETag, value x} and {title, string}
            // gives hash x and one non-collection property title of type string; without
            // propertyDefinitions the list is empty and the hash is null.
            return new Widget.Custom.CustomWidgetDefinition(
                identifier, hashValue, propertyDefinitions);
        }
    }
}

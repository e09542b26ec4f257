/*
 * Turns one app definition's "objectTypes" array into a lazy sequence of ObjectTypeDefinition
 * values, all tagged with the app's "id". For each entry, SummaryLoader reads the summary, the
 * icon hashes are kept, LoadContextMenuItems sorts the menu, and the lazy LoadFields sequence is
 * passed to SetFields. Nothing is read until the caller enumerates the result.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads the "objectTypes" of an app:
    /// <code>{ "objectType": "smartdesign.address.ADDRESS", "summary": { ... },
    /// "recordIconHash": "...", "viewIconHash": "...", "linkWithIconHash": "...",
    /// "contextMenu": [ { "command": "app.call", "position": 10 } ],
    /// "fields": [ { "name": "FULLNAME", "type": "String", "caption": "$Name", "mandatory": true,
    /// "hidden": false, "script": { ... }, "validations": [ { ... } ] },
    /// { "name": "BCARDFRONT_LINK", "type": "Link", "targetObjectType": "smartdesign.document.DOCUMENT",
    /// "linkAttribute": "BCARDFRONT" } ] }</code>
    /// Entries without an object type, and fields without a name or with an unknown type, are
    /// skipped.
    /// </summary>
    public class ObjectTypeLoader : IMultipleDefinitionsLoader<ObjectTypeDefinition>
    {
        /// <summary>
        /// This is an iterator, so a missing array or a malformed entry only takes effect when the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<ObjectTypeDefinition> Load(JToken jsonAppDefinition)
        {
            // The app id may be null; it is passed on unchanged to every definition built from
            // this app.
            var inAppId = jsonAppDefinition.Value<string>("id");
            var objectTypesJson = jsonAppDefinition.Value<JArray>("objectTypes");
            if (objectTypesJson == null)
            {
                yield break;
            }

            // Array items that are not JSON objects are skipped silently, the same as entries
            // without an "objectType".
            foreach (var objectTypeJson in objectTypesJson.OfType<JObject>())
            {
                var objectTypeId = objectTypeJson.Value<string>("objectType");
                if (string.IsNullOrEmpty(objectTypeId))
                {
                    continue;
                }

                var objectType = ObjectType.CreateWithFullyQualifiedTypeId(objectTypeId);
                var objectTypeDefinition = new ObjectTypeDefinition(inAppId, objectType)
                {
                    Summary = SummaryLoader.Load(objectTypeJson.Value<JObject>("summary")),
                    Icons = new ObjectTypeIconDefinition(objectType,
                        objectTypeJson.Value<string>("recordIconHash"),
                        objectTypeJson.Value<string>("viewIconHash"),
                        objectTypeJson.Value<string>("linkWithIconHash")),
                    ContextMenuItems = LoadContextMenuItems(objectTypeJson.Value<JArray>("contextMenu"))
                };
                // LoadFields is lazy, so its fields are only parsed when SetFields or a later
                // reader enumerates them.
                objectTypeDefinition.SetFields(LoadFields(objectTypeJson.Value<JArray>("fields")));

                yield return objectTypeDefinition;
            }
        }

        /// <summary>
        /// Returns null when there is no "contextMenu" array and an empty array when every item
        /// lacks a command. A missing "position" counts as 0.
        /// </summary>
        private static IReadOnlyCollection<ContextMenuItemDefinition> LoadContextMenuItems(JArray contextMenuJson)
        {
            if (contextMenuJson == null)
            {
                return null;
            }

            return contextMenuJson.OfType<JObject>()
                .Where(itemJson => !string.IsNullOrEmpty(itemJson.Value<string>("command")))
                .Select(itemJson => new ContextMenuItemDefinition(itemJson.Value<string>("command"), itemJson.Value<int?>("position") ?? 0))
                .OrderBy(item => item.Position)
                .ToArray();
        }

        private static IEnumerable<FieldDefinition> LoadFields(JArray fieldsJson)
        {
            if (fieldsJson == null)
            {
                yield break;
            }

            foreach (var fieldJson in fieldsJson.OfType<JObject>())
            {
                var name = fieldJson.Value<string>("name");
                var typeName = fieldJson.Value<string>("type");
                // The type name is matched ignoring case, so "link" and "Link" both parse.
                // Enum.TryParse also accepts numeric strings. A field with no name, or with a type
                // that does not parse, is dropped without a log message.
                if (string.IsNullOrEmpty(name) || !System.Enum.TryParse(typeName, true, out FieldType fieldType))
                {
                    continue;
                }

                var fieldDefinition = new FieldDefinition((FieldName) name, fieldType)
                {
                    Mandatory = fieldJson.Value<bool?>("mandatory") ?? false,
                    Hidden = fieldJson.Value<bool?>("hidden") ?? false
                };
                var targetObjectType = fieldJson.Value<string>("targetObjectType");
                // "linkAttribute" is only read when a target object type is given. Without a
                // target it is ignored even if present.
                if (!string.IsNullOrEmpty(targetObjectType))
                {
                    fieldDefinition.TargetObjectType = ObjectType.CreateWithFullyQualifiedTypeId(targetObjectType);
                    fieldDefinition.LinkAttribute = fieldJson.Value<string>("linkAttribute");
                }

                var caption = fieldJson.Value<string>("caption");
                // An empty caption string still creates a TranslationProperty. Only a missing key,
                // or a key that reads as null, leaves Caption unset.
                if (caption != null)
                {
                    fieldDefinition.Caption = new TranslationProperty(caption);
                }

                // A "script" value that is not a JSON object, such as a string, is ignored.
                if (fieldJson["script"] is JObject scriptJson)
                {
                    fieldDefinition.Script = new ScriptProperty(scriptJson);
                }

                // Validations stays null when there is no "validations" array. Array items that
                // are not objects are skipped.
                fieldDefinition.Validations = fieldJson.Value<JArray>("validations")?
                    .OfType<JObject>()
                    .Select(validationJson => new ScriptProperty(validationJson))
                    .ToArray();

                yield return fieldDefinition;
            }
        }
    }
}

/*
 * Converts a Schema to and from JSON of the shape {"name": ..., "properties": {"fields": {...}}},
 * where each entry under "fields" is keyed by field name and holds one field's description.
 * Writing walks the schema's FieldDescription items and emits only the attributes that are set,
 * plus a nested "rootNode" object for a suggestion tree. Reading loads the whole token first, then
 * passes the fields object to ReadSchema, which builds one FieldDescription per property from
 * small extractors that return null or a default when a key is absent. The suggestion tree is
 * written and read recursively, depth-first, with each child nested in its parent's "children"
 * array.
 */
using System;
using System.Collections.Generic;
using VelreRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.Converters
{
    public class SchemaConverter : EntityConverter<Schema.Schema>
    {
        /// <summary>
        /// The nesting order matters: the three WriteEndObject calls close "fields", "properties"
        /// and the outer object, in that order.
        /// </summary>
        protected override void WriteJson(JsonWriter writer, Schema.Schema entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            SerializeObjectTypeName(writer, entity);
            writer.WritePropertyName("properties");
            writer.WriteStartObject();
            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            SerializeFields(writer, entity);
            writer.WriteEndObject();
            writer.WriteEndObject();
            writer.WriteEndObject();
        }

        /// <summary>
        /// The full JObject is loaded before anything is read, so key order in the input does not
        /// matter.
        /// </summary>
        protected override Schema.Schema ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            return GetSchemaFromJobject(jObject, serializer);
        }

        private Schema.Schema GetSchemaFromJobject(JObject jObject, JsonSerializer serializer)
        {
            // "name" and "properties"."fields" must both be present, because neither has a
            // fallback.
            string objectTypeName = jObject["name"].ToString();
            return ReadSchema((ObjectTypeName) objectTypeName, (JObject) jObject["properties"]["fields"], serializer);
        }

        /// <summary>
        /// Internal, so a caller that already holds a fields object and a type name can build a
        /// Schema without the outer wrapper. Fields keep the order of the JSON properties, and an
        /// empty fields object yields a schema with no fields.
        /// </summary>
        internal Schema.Schema ReadSchema(ObjectTypeName objectTypeName, JObject fieldsObject, JsonSerializer serializer)
        {
            List<FieldDescription> fieldDescriptions = new List<FieldDescription>();

            foreach (KeyValuePair<string, JToken> property in fieldsObject)
            {
                if (property.Key == null)
                {
                    throw new JsonException("Key should always have value. If there isn't then the JSON is invalid.");
                }
                string fieldName = property.Key;
                fieldDescriptions.Add(ParseFieldDescription(property.Value, fieldName, serializer));
            }
            return new Schema.Schema(objectTypeName, fieldDescriptions);
        }

        private void SerializeObjectTypeName(JsonWriter writer, Schema.Schema schema)
        {
            writer.WritePropertyName("name");
            writer.WriteValue((string) schema.ObjectTypeName);
        }

        /// <summary>
        /// Each field is written as an object keyed by its name, and the name is repeated inside
        /// under "name". Most attributes are written only when set, so the extractors read them
        /// back as null or their default. "formatOption" has no check and is written for every
        /// field.
        /// </summary>
        private void SerializeFields(JsonWriter writer, Schema.Schema schema)
        {
            foreach (FieldDescription fieldDescription in schema)
            {
                writer.WritePropertyName(fieldDescription.FieldName.ToString());
                writer.WriteStartObject();
                WriteField(writer, "maxLength", fieldDescription.MaximumLength);
                WriteField(writer, "name", fieldDescription.FieldName.ToString());
                WriteField(writer, "displayname", fieldDescription.DisplayName);
                WriteField(writer, "type", fieldDescription.FieldTypeName);
                if (!string.IsNullOrEmpty(fieldDescription.ItemTypeName))
                {
                    writer.WritePropertyName("items");
                    writer.WriteStartObject();
                    WriteField(writer, "type", fieldDescription.ItemTypeName);
                    writer.WriteEndObject();
                }
                WriteField(writer, "accessPermission", fieldDescription.Right);
                WriteField(writer, "minValue", fieldDescription.MinValue);
                WriteField(writer, "maxValue", fieldDescription.MaxValue);

                if (fieldDescription.PossibleValues != null)
                {
                    WriteObject(writer, "possibleValues", fieldDescription.PossibleValues);
                }

                if (fieldDescription.PossibleValueCardinality != null)
                {
                    WriteObject(writer, "cardinality", fieldDescription.PossibleValueCardinality.Value);
                }

                if (fieldDescription.SuggestedValues != null)
                {
                    WriteObject(writer, "suggestedValues", fieldDescription.SuggestedValues);
                }

                if (fieldDescription.SuggestedTypes != null)
                {
                    WriteObject(writer, "suggestedTypes", fieldDescription.SuggestedTypes);
                }
                if (fieldDescription.CustomValueAllowed.HasValue)
                {
                    WriteObject(writer, "customValueAllowed", fieldDescription.CustomValueAllowed);
                }
                WriteObject(writer, "formatOption", fieldDescription.FormatOption);

                if (fieldDescription.Precision.HasValue)
                {
                    WriteObject(writer, "precision", fieldDescription.Precision.Value);
                }
                if (fieldDescription.Scale.HasValue)
                {
                    WriteObject(writer, "scale", fieldDescription.Scale.Value);
                }
                if (fieldDescription.SystemField.HasValue)
                {
                    WriteObject(writer, "systemField", fieldDescription.SystemField.Value);
                }
                if (fieldDescription.Updateable.HasValue)
                {
                    WriteObject(writer, "updateable", fieldDescription.Updateable.Value);
                }
                if (fieldDescription.Mandatory.HasValue)
                {
                    WriteObject(writer, "mandatory", fieldDescription.Mandatory.Value);
                }
                if (fieldDescription.Recommended.HasValue)
                {
                    WriteObject(writer, "recommended", fieldDescription.Recommended.Value);
                }
                if (fieldDescription.Hidden.HasValue)
                {
                    WriteObject(writer, "hidden", fieldDescription.Hidden.Value);
                }
                if (fieldDescription.Custom.HasValue)
                {
                    WriteObject(writer, "custom", fieldDescription.Custom.Value);
                }
                if (fieldDescription.Suffix != null)
                {
                    WriteObject(writer, "suffix", fieldDescription.Suffix);
                }
                if (fieldDescription.SuggestedStringTree != null)
                {
                    WriteSuggestedTree(writer, fieldDescription.SuggestedStringTree);
                }

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// When value is null, both the property name and the value are skipped. This keeps absent
        /// attributes out of the JSON instead of writing explicit nulls.
        /// </summary>
        private static void WriteField(JsonWriter writer, string name, object value)
        {
            if (value != null)
            {
                writer.WritePropertyName(name);
                writer.WriteValue(value);
            }
        }

        /// <summary>
        /// The value is converted through JToken.FromObject, which uses a default serializer rather
        /// than the one passed to WriteJson. The resulting token is then copied into the writer.
        /// </summary>
        private void WriteObject<T>(JsonWriter writer, string name, T objectValue)
        {
            writer.WritePropertyName(name);
            JToken jObject = JToken.FromObject(objectValue);
            jObject.WriteTo(writer);
        }

        /// <summary>
        /// An empty tree writes nothing, not even the "rootNode" key, so it reads back as a null
        /// tree rather than an empty one.
        /// </summary>
        private void WriteSuggestedTree(JsonWriter writer, Tree<StringTreeSuggestNodeDescription> tree)
        {
            if (tree.IsEmpty())
            {
                return;
            }
            StringTreeSuggestNodeDescription root = tree.Root;
            writer.WritePropertyName("rootNode");
            WriteTreeNode(writer, tree, root);
        }

        /// <summary>
        /// Every node gets a "children" array, even when it is empty. The reader casts "children"
        /// to JArray on every node, so written output stays readable.
        /// </summary>
        private static void WriteTreeNode(JsonWriter writer, Tree<StringTreeSuggestNodeDescription> tree,
            StringTreeSuggestNodeDescription node)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("value");
            writer.WriteValue(node.Value);
            // "rawValue" is optional, and the reader treats its absence as null.
            if (node.HasDatabaseLanguageValue)
            {
                writer.WritePropertyName("rawValue");
                writer.WriteValue(node.GetDatabaseLanguageValue());
            }
            writer.WritePropertyName("selectable");
            writer.WriteValue(node.Selectable);
            writer.WritePropertyName("childrenMultiSelect");
            writer.WriteValue(node.ChildrenMultiSelect);
            writer.WritePropertyName("children");
            writer.WriteStartArray();
            foreach (StringTreeSuggestNodeDescription child in tree.ChildrenOf(node))
            {
                WriteTreeNode(writer, tree, child);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        /// <summary>
        /// The argument order must match the FieldDescription constructor. "systemField" is the
        /// only bool that falls back to false when absent; the other bools stay null.
        /// </summary>
        private static FieldDescription ParseFieldDescription(
            JToken fieldToken, string fieldName, JsonSerializer serializer)
        {
            return new FieldDescription(
                (FieldName) fieldName,
                ExtractType(fieldToken),
                ExtractItemType(fieldToken),
                ExtractDisplayName(fieldToken),
                ExtractFieldRight(fieldToken),
                ExtractPossibleValues(fieldToken, serializer),
                ExtractPossibleValueCardinality(fieldToken),
                ExtractSuggestedValues(fieldToken, serializer),
                ExtractSuggestedTypes(fieldToken, serializer),
                ExtractCustomValueAllowed(fieldToken),
                ExtractMaximumLength(fieldToken),
                ExtractMinValue(fieldToken),
                ExtractMaxValue(fieldToken),
                ExtractFormatOption(fieldToken, fieldName),
                ExtractIntegerProperty(fieldToken, "precision"),
                ExtractIntegerProperty(fieldToken, "scale"),
                ExtractBoolProperty(fieldToken, "systemField", false),
                ExtractBoolProperty(fieldToken, "updateable"),
                ExtractMandatory(fieldToken),
                ExtractBoolProperty(fieldToken, "recommended"),
                ExtractBoolProperty(fieldToken, "hidden"),
                ExtractBoolProperty(fieldToken, "custom"),
                ExtractStringProperty(fieldToken, "suffix"),
                ExtractSuggestionTree(fieldToken));
        }

        /// <summary>
        /// Returns null when there is no "rootNode", which matches what WriteSuggestedTree emits
        /// for an empty tree.
        /// </summary>
        private static Tree<StringTreeSuggestNodeDescription> ExtractSuggestionTree(JToken fieldToken)
        {
            if (fieldToken["rootNode"] == null)
            {
                return null;
            }
            Tree<StringTreeSuggestNodeDescription> tree = new Tree<StringTreeSuggestNodeDescription>();
            JToken rootNodeToken = fieldToken["rootNode"];
            // The root has no parent, so its path is its own value and its parentMultiSelect is
            // false.
            StringTreeSuggestNodeDescription rootNodeDescription = ExtractStringTreeSuggestNode(rootNodeToken, null);
            tree.AddRoot(rootNodeDescription);

            BuildUpSuggestionTree(tree, rootNodeToken, rootNodeDescription);
            return tree;
        }

        /// <summary>
        /// The traversal is depth-first. Each child is added under its parent before its own
        /// children are read, so a parent is always in the tree when AddNodeWithParent is called
        /// for its children. Every node token, leaves included, is expected to carry a "children"
        /// array.
        /// </summary>
        private static void BuildUpSuggestionTree(Tree<StringTreeSuggestNodeDescription> tree, JToken nodeToken,
            StringTreeSuggestNodeDescription parentNodeDescription)
        {
            foreach (JToken childNodeToken in (JArray)nodeToken["children"])
            {
                StringTreeSuggestNodeDescription childrenNodeDescription =
                    ExtractStringTreeSuggestNode(childNodeToken, parentNodeDescription);

                tree.AddNodeWithParent(childrenNodeDescription, parentNodeDescription);
                // Recursion happens only for non-empty children arrays; an empty array ends that
                // branch.
                if (((JArray) childNodeToken["children"]).Count != 0)
                {
                    BuildUpSuggestionTree(tree, childNodeToken, childrenNodeDescription);
                }
            }
        }

        /// <summary>
        /// Builds one node from its token and its parent. "value", "selectable" and
        /// "childrenMultiSelect" are read unconditionally, while "rawValue" may be absent.
        /// </summary>
        private static StringTreeSuggestNodeDescription ExtractStringTreeSuggestNode(
            JToken nodeToken, StringTreeSuggestNodeDescription parentNodeDescription)
        {
            string value = nodeToken["value"].Value<string>();
            string rawValue = nodeToken["rawValue"]?.Value<string>();

            // The path joins ancestor values with " | ". For example, root "Cars" has path "Cars",
            // and its child "Sedan" gets "Cars | Sedan". If the parent's path is null or empty,
            // the child's path is just its own value.
            string path = string.IsNullOrEmpty(parentNodeDescription?.Path)
                ? value
                : parentNodeDescription?.Path + " | " + value;
            bool selectable = nodeToken["selectable"].Value<bool>();
            bool childrenMultiSelect = nodeToken["childrenMultiSelect"].Value<bool>();
            // A node's parentMultiSelect copies its parent's childrenMultiSelect, so that setting
            // is stored on each child as well as on the parent.
            bool parentMultiSelect = parentNodeDescription?.ChildrenMultiSelect ?? false;

            return new StringTreeSuggestNodeDescription(
                value,
                path,
                selectable,
                parentMultiSelect,
                childrenMultiSelect,
                rawValue);
        }

        private static int? ExtractMaximumLength(JToken fieldToken)
        {
            JToken token = fieldToken["maxLength"];
            return token?.Value<int?>();
        }

        private static string ExtractDisplayName(JToken fieldToken)
        {
            JToken token = fieldToken["displayname"];
            return token?.Value<string>();
        }

        private static string ExtractType(JToken fieldToken)
        {
            JToken token = fieldToken["type"];
            return token?.Value<string>();
        }

        /// <summary>
        /// Reads the nested "items"."type"; a missing "items" or a missing "type" both give null.
        /// </summary>
        private static string ExtractItemType(JToken fieldToken)
        {
            JToken token = fieldToken["items"];
            JToken itemType = token?["type"];
            return itemType?.Value<string>();
        }

        /// <summary>
        /// If the value is absent or Enum.TryParse cannot match it, fieldRight stays at its
        /// default, so an unknown permission is not an error.
        /// </summary>
        private static FieldRight ExtractFieldRight(JToken fieldToken)
        {
            JToken token = fieldToken["accessPermission"];
            Enum.TryParse(token?.Value<string>(), out FieldRight fieldRight);
            return fieldRight;
        }

        /// <summary>
        /// Uses the serializer passed in, so converters registered on it apply to possible values.
        /// An absent key gives null.
        /// </summary>
        private static IPossibleValueCollection ExtractPossibleValues(
            JToken fieldToken, JsonSerializer serializer)
        {
            JToken possibleValuesToken = fieldToken["possibleValues"];
            if (possibleValuesToken != null)
            {
                return serializer.Deserialize<PossibleValues>(possibleValuesToken.CreateReader());
            }
            return null;
        }

        private static PossibleValueCardinality? ExtractPossibleValueCardinality(JToken fieldToken)
        {
            JToken cardinalityToken = fieldToken["cardinality"];
            return cardinalityToken?.ToObject<PossibleValueCardinality>();
        }

        private static SuggestedValues ExtractSuggestedValues(JToken fieldToken, JsonSerializer serializer)
        {
            JToken possibleValuesToken = fieldToken["suggestedValues"];
            if (possibleValuesToken != null)
            {
                return serializer.Deserialize<SuggestedValues>(possibleValuesToken.CreateReader());
            }
            return null;
        }

        private static SuggestedTypes ExtractSuggestedTypes(JToken fieldToken, JsonSerializer serializer)
        {
            JToken possibleValuesToken = fieldToken["suggestedTypes"];
            if (possibleValuesToken != null)
            {
                return serializer.Deserialize<SuggestedTypes>(possibleValuesToken.CreateReader());
            }
            return null;
        }

        private static bool? ExtractCustomValueAllowed(JToken fieldToken)
        {
            JToken customValueAllowedToken = fieldToken["customValueAllowed"];
            return customValueAllowedToken?.Value<bool?>();
        }

        private static double? ExtractMaxValue(JToken fieldToken)
        {
            JToken maxValueToken = fieldToken["maxValue"];
            return maxValueToken?.Value<double?>();
        }

        private static double? ExtractMinValue(JToken fieldToken)
        {
            JToken minValueToken = fieldToken["minValue"];
            return minValueToken?.Value<double?>();
        }

        /// <summary>
        /// "formatOption" is a comma-separated list of enum names combined with bitwise OR, so
        /// "A,B" gives A | B. An absent key gives NONE. A part that Enum.TryParse cannot match
        /// contributes the enum's default value to the OR.
        /// </summary>
        private static FormatOption ExtractFormatOption(JToken fieldToken, string fieldName)
        {
            FormatOption result = FormatOption.NONE;
            string[] formatOptions = fieldToken["formatOption"]?.Value<string>()?.Split(',');

            if (formatOptions == null)
            {
                return result;
            }

            foreach (string singleOption in formatOptions)
            {
                result |= ParseToFormatOption(singleOption);
            }
            return result;
        }

        /// <summary>
        /// An explicit "mandatory" wins. Otherwise "optional": false means mandatory, so
        /// {"optional": false} gives true, while {"optional": true} or neither key gives null.
        /// {"mandatory": false, "optional": false} gives false.
        /// </summary>
        private static bool? ExtractMandatory(JToken fieldToken)
        {
            bool? mandatory = ExtractBoolProperty(fieldToken, "mandatory");
            bool? optional = ExtractBoolProperty(fieldToken, "optional");
            if (mandatory.HasValue)
            {
                return mandatory;
            }
            if (optional.HasValue && optional.Value == false)
            {
                return true;
            }
            return null;
        }

        private static FormatOption ParseToFormatOption(string singleOption)
        {
            Enum.TryParse<FormatOption>(singleOption, out var result);
            return result;
        }

        private static string ExtractStringProperty(JToken fieldToken, string propertyName)
        {
            JToken token = fieldToken[propertyName];
            return token?.Value<string>();
        }

        /// <summary>
        /// A missing key gives null; a present value is read as an int.
        /// </summary>
        private static int? ExtractIntegerProperty(JToken fieldToken, string propertyName)
        {
            JToken token = fieldToken[propertyName];
            return token?.Value<int>();
        }

        /// <summary>
        /// A missing key or a JSON null yields defaultValue.
        /// </summary>
        private static bool? ExtractBoolProperty(JToken fieldToken, string fieldName, bool? defaultValue = null)
        {
            JToken token = fieldToken[fieldName];
            return token?.Value<bool?>() ?? defaultValue;
        }
    }
}

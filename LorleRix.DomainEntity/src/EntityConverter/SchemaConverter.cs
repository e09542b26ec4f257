/*
 * Converts a schema, which is an object type name plus a list of field descriptions, to and from
 * JSON shaped as name and properties.fields, with each field keyed by its field name. Writing
 * emits only the attributes that are set for each field: WriteField handles scalar values that may
 * be null, and WriteObject handles nested values serialized through JToken. Reading loads the
 * object, then ReadSchema builds one FieldDescription per property of fields through
 * ParseFieldDescription, which calls one small extractor per attribute. Optional suggestion trees
 * are written recursively under rootNode and rebuilt node by node, and each node's path is derived
 * from its parent's path.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using VelreRa.Util;

using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class SchemaConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var schema = (Schema.Schema) value;
            writer.WriteStartObject();

            SerializeObjectTypeName(writer, schema);

            writer.WritePropertyName("properties");
            writer.WriteStartObject();
            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            SerializeFields(writer, schema);
            writer.WriteEndObject();

            writer.WriteEndObject();

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            return GetSchemaFromJobject(jObject, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Schema.Schema);
        }

        private Schema.Schema GetSchemaFromJobject(JObject jObject, JsonSerializer serializer)
        {
            // Both name and properties.fields are required: a missing name or properties object
            // makes these lookups throw, and fields must be a JSON object for the cast to succeed.
            var objectTypeName = jObject["name"].ToString();
            return ReadSchema((ObjectTypeName) objectTypeName, (JObject) jObject["properties"]["fields"],
                serializer);
        }

        internal Schema.Schema ReadSchema(ObjectTypeName objectTypeName, JObject fieldsObject,
            JsonSerializer serializer)
        {
            var fieldDescriptions = new List<FieldDescription>();
            // Fields are added in the order the JSON object enumerates its properties, and each
            // property key becomes the field name.
            foreach (var fieldObject in fieldsObject)
            {
                if (fieldObject.Key == null)
                {
                    //should never happen
                    throw new JsonException($"Key should always have value. If there isn't then the JSON is invalid.");
                }

                var fieldName = fieldObject.Key;
                fieldDescriptions.Add(ParseFieldDescription(fieldObject.Value, fieldName, serializer));
            }

            return new Schema.Schema(objectTypeName, fieldDescriptions);
        }

        private void SerializeObjectTypeName(JsonWriter writer, Schema.Schema schema)
        {
            writer.WritePropertyName("name");
            writer.WriteValue((string) schema.ObjectTypeName);
        }

        private void SerializeFields(JsonWriter writer, Schema.Schema schema)
        {
            // Enumerating the schema yields its field descriptions, and each one is written as an
            // object under its own field name.
            foreach (var field in schema)
            {
                writer.WritePropertyName(field.FieldName.ToString());
                writer.WriteStartObject();

                // WriteField drops null values, so unset optional attributes such as maxLength,
                // minValue and maxValue are left out rather than written as null.
                WriteField(writer, "maxLength", field.MaximumLength);
                WriteField(writer, "name", field.FieldName.ToString());
                WriteField(writer, "displayname", field.DisplayName);
                WriteField(writer, "type", field.FieldTypeName.ToString());
                // The item type goes into a nested items object, which matches where
                // ExtractItemType reads it back from, items.type.
                if (!string.IsNullOrEmpty(field.ItemTypeName))
                {
                    writer.WritePropertyName("items");
                    writer.WriteStartObject();
                    WriteField(writer, "type", field.ItemTypeName.ToString());
                    writer.WriteEndObject();
                }

                WriteField(writer, "accessPermission", field.Right);
                WriteField(writer, "minValue", field.MinValue);
                WriteField(writer, "maxValue", field.MaxValue);
                if (field.PossibleValues != null)
                {
                    WriteObject(writer, "possibleValues", field.PossibleValues);
                }

                // Nullable attributes are written only when they have a value, so false and 0
                // still appear while unset ones are omitted.
                if (field.PossibleValueCardinality.HasValue)
                {
                    WriteObject(writer, "cardinality", field.PossibleValueCardinality.Value);
                }

                if (field.SuggestedValues != null)
                {
                    WriteObject(writer, "suggestedValues", field.SuggestedValues);
                }

                if (field.SuggestedTypes != null)
                {
                    WriteObject(writer, "suggestedTypes", field.SuggestedTypes);
                }

                if (field.CustomValueAllowed.HasValue)
                {
                    WriteObject(writer, "customValueAllowed", field.CustomValueAllowed);
                }

                // formatOption is written for every field, unlike the guarded attributes around
                // it. On read, an absent value falls back to NONE.
                WriteObject(writer, "formatOption", field.FormatOption);

                if (field.Precision.HasValue)
                {
                    WriteObject(writer, "precision", field.Precision.Value);
                }

                if (field.Scale.HasValue)
                {
                    WriteObject(writer, "scale", field.Scale.Value);
                }

                if (field.SystemField.HasValue)
                {
                    WriteObject(writer, "systemField", field.SystemField.Value);
                }
                if (field.Updateable.HasValue)
                {
                    WriteObject(writer, "updateable", field.Updateable.Value);
                }
                if (field.Mandatory.HasValue)
                {
                    WriteObject(writer, "mandatory", field.Mandatory.Value);
                }
                if (field.Recommended.HasValue)
                {
                    WriteObject(writer, "recommended", field.Recommended.Value);
                }
                if (field.Hidden.HasValue)
                {
                    WriteObject(writer, "hidden", field.Hidden.Value);
                }
                if (field.Custom.HasValue)
                {
                    WriteObject(writer, "custom", field.Custom.Value);
                }
                if (field.Suffix != null)
                {
                    WriteObject(writer, "suffix", field.Suffix);
                }
                // An empty tree writes nothing, so it reads back as a null tree rather than an
                // empty one.
                if (field.SuggestedStringTree != null)
                {
                    WriteSuggestedTree(writer, field.SuggestedStringTree);
                }

                writer.WriteEndObject();
            }
        }

        private static void WriteField(JsonWriter writer, string name, object value)
        {
            // When the value is null, the property name is skipped as well, so a reader sees the
            // property as absent rather than as JSON null.
            if (value != null)
            {
                writer.WritePropertyName(name);
                writer.WriteValue(value);
            }
        }

        private void WriteObject<T>(JsonWriter writer, string name, T objectValue)
        {
            writer.WritePropertyName(name);
            // Callers check for null before calling this, except for formatOption, whose enum
            // value cannot be null.
            JToken.FromObject(objectValue).WriteTo(writer);
        }

        private void WriteSuggestedTree(JsonWriter writer, Tree<StringTreeSuggestNodeDescription> tree)
        {
            if (tree.IsEmpty())
            {
                return;
            }

            var root = tree.Root;
            writer.WritePropertyName("rootNode");

            WriteTreeNode(writer, tree, root);
        }

        private static void WriteTreeNode(JsonWriter writer, Tree<StringTreeSuggestNodeDescription> tree,
            StringTreeSuggestNodeDescription node)
        {
            // Each node becomes an object with value, an optional rawValue, selectable,
            // childrenMultiSelect and a children array. Nodes are written depth first, and
            // children appear in the order tree.ChildrenOf returns them.
            writer.WriteStartObject();

            writer.WritePropertyName("value");
            writer.WriteValue(node.Value);
            // rawValue is written only when the node carries a database-language value, and the
            // reader treats its absence as null.
            if (node.HasDatabaseLanguageValue)
            {
                writer.WritePropertyName("rawValue");
                writer.WriteValue(node.GetDatabaseLanguageValue());
            }

            writer.WritePropertyName("selectable");
            writer.WriteValue(node.Selectable);

            writer.WritePropertyName("childrenMultiSelect");
            writer.WriteValue(node.ChildrenMultiSelect);

            // children is written for every node, even as an empty array; the reader depends on
            // this because it casts every node's children to an array.
            writer.WritePropertyName("children");
            writer.WriteStartArray();

            foreach (var child in tree.ChildrenOf(node))
            {
                WriteTreeNode(writer, tree, child);
            }

            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        private static FieldDescription ParseFieldDescription(JToken fieldToken, string fieldName,
            JsonSerializer serializer)
        {
            // The argument order must match the FieldDescription constructor, since many
            // neighbouring arguments share a type, such as the five nullable booleans after
            // systemField. systemField alone defaults to false when absent.
            return new FieldDescription(
                (FieldName) fieldName,
                (FieldTypeName) ExtractType(fieldToken),
                (FieldTypeName) ExtractItemType(fieldToken),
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
                ExtractBoolProperty(fieldToken, "mandatory"),
                ExtractBoolProperty(fieldToken, "recommended"),
                ExtractBoolProperty(fieldToken, "hidden"),
                ExtractBoolProperty(fieldToken, "custom"),
                ExtractStringProperty(fieldToken, "suffix"),
                ExtractSuggestionTree(fieldToken));
        }

        private static Tree<StringTreeSuggestNodeDescription> ExtractSuggestionTree(JToken fieldToken)
        {
            // Without a rootNode property the field has no tree, and null is returned rather than
            // an empty tree.
            if (fieldToken["rootNode"] == null)
            {
                return null;
            }

            var tree = new Tree<StringTreeSuggestNodeDescription>();
            var rootNodeToken = fieldToken["rootNode"];

            //val, rawVal, selectable, children, childrenMultiSelect
            var rootNodeDescription = ExtractStringTreeSuggestNode(rootNodeToken, null);
            // The root goes in first so that the recursive step below can attach its children to
            // it with AddNodeWithParent.
            tree.AddRoot(rootNodeDescription);
            BuildUpSuggestionTree(tree, rootNodeToken, rootNodeDescription);
            return tree;
        }

        private static void BuildUpSuggestionTree(Tree<StringTreeSuggestNodeDescription> tree, JToken nodeToken,
            StringTreeSuggestNodeDescription parentNodeDescription)
        {
            // Every node token must carry a children array, because the cast and the enumeration
            // fail on a node without one. Recursion descends only into children that have children
            // of their own, so leaves are added without a further call.
            foreach (var childNode in (JArray) nodeToken["children"])
            {
                var childNodeDescription = ExtractStringTreeSuggestNode(childNode, parentNodeDescription);
                tree.AddNodeWithParent(childNodeDescription, parentNodeDescription);
                if (((JArray) childNode["children"]).Count != 0)
                {
                    BuildUpSuggestionTree(tree, childNode, childNodeDescription);
                }
            }
        }

        private static StringTreeSuggestNodeDescription ExtractStringTreeSuggestNode(JToken nodeToken,
            StringTreeSuggestNodeDescription parentNodeDescription)
        {
            var value = nodeToken["value"].Value<string>();
            var rawValue = nodeToken["rawValue"]?.Value<string>();
            // The path joins the parent's path and this node's value with " | ", and the root,
            // which has no parent, uses its value alone. For example, root Fruit, child Apple and
            // grandchild Red get the paths Fruit, Fruit | Apple and Fruit | Apple | Red.
            var path = (string.IsNullOrEmpty(parentNodeDescription?.Path))
                ? value
                : parentNodeDescription?.Path + " | " + value;

            // value, selectable and childrenMultiSelect are required on every node, while rawValue
            // is optional.
            var selectable = nodeToken["selectable"].Value<bool>();
            var childrenMultiSelect = nodeToken["childrenMultiSelect"].Value<bool>();
            // Each node records whether its parent allows multiple selection among its children;
            // the root gets false.
            var parentChildrenMultiSelect = parentNodeDescription?.ChildrenMultiSelect ?? false;

            return new StringTreeSuggestNodeDescription(
                value,
                path,
                selectable,
                parentChildrenMultiSelect,
                childrenMultiSelect,
                rawValue);
        }

        private static int? ExtractMaximumLength(JToken fieldToken)
        {
            var jToken = fieldToken["maxLength"];
            // maxLength is read as int?, so a JSON null yields null rather than failing.
            return jToken?.Value<int?>();
        }

        private static string ExtractDisplayName(JToken fieldToken)
        {
            return fieldToken["displayname"]?.Value<string>();
        }

        private static string ExtractType(JToken fieldToken)
        {
            return fieldToken["type"]?.Value<string>();
        }

        private static string ExtractItemType(JToken fieldToken)
        {
            // The item type sits one level down in items.type, and either level being missing
            // gives null.
            return fieldToken["items"]?["type"]?.Value<string>();
        }

        private static FieldRight ExtractFieldRight(JToken fieldToken)
        {
            FieldRight fieldRight;
            // A missing or unrecognised accessPermission leaves fieldRight at default(FieldRight),
            // the member with numeric value 0.
            Enum.TryParse(fieldToken["accessPermission"]?.Value<string>(), out fieldRight);
            return fieldRight;
        }

        private static IPossibleValueCollection ExtractPossibleValues(JToken fieldToken, JsonSerializer serializer)
        {
            var possibleValues = fieldToken["possibleValues"];
            // Possible values are deserialized through the serializer passed in, so any converters
            // it carries for PossibleValues apply.
            return possibleValues != null ? serializer.Deserialize<PossibleValues>(possibleValues.CreateReader()) : null;
        }

        private static PossibleValueCardinality? ExtractPossibleValueCardinality(JToken fieldToken)
        {
            // cardinality is converted with ToObject, which uses a default serializer rather than
            // the one passed in.
            return fieldToken["cardinality"]?.ToObject<PossibleValueCardinality>();
        }

        private static SuggestedValues ExtractSuggestedValues(JToken fieldToken, JsonSerializer serializer)
        {
            var suggestedValues = fieldToken["suggestedValues"];
            if (suggestedValues != null)
            {
                return serializer.Deserialize<SuggestedValues>(suggestedValues.CreateReader());
            }

            return null;
        }

        private static SuggestedTypes ExtractSuggestedTypes(JToken fieldToken, JsonSerializer serializer)
        {
            var suggestedTypes = fieldToken["suggestedTypes"];
            if (suggestedTypes != null)
            {
                return serializer.Deserialize<SuggestedTypes>(suggestedTypes.CreateReader());
            }

            return null;
        }

        private static bool? ExtractCustomValueAllowed(JToken fieldToken)
        {
            return fieldToken["customValueAllowed"]?.Value<bool?>();
        }

        private static double? ExtractMaxValue(JToken fieldToken)
        {
            return fieldToken["maxValue"]?.Value<double?>();
        }

        private static double? ExtractMinValue(JToken fieldToken)
        {
            return fieldToken["minValue"]?.Value<double?>();
        }

        private static FormatOption ExtractFormatOption(JToken fieldToken, string fieldName)
        {
            // Format options are a comma-separated list combined as flags, so two recognised names
            // joined by a comma yield both flags ORed together. A piece that fails to parse
            // contributes the enum's zero value, and an absent property gives NONE.
            var extractedFormatOption = FormatOption.NONE;
            var rawFormatOption = fieldToken["formatOption"]?.Value<string>();
            var rawFormatOptions = rawFormatOption?.Split(',');
            if (rawFormatOptions == null)
            {
                return extractedFormatOption;
            }

            foreach (var option in rawFormatOptions)
            {
                extractedFormatOption |= ParseToFormatOption(option);
            }

            return extractedFormatOption;
        }

        private static FormatOption ParseToFormatOption(string singleOption)
        {
            FormatOption formatOption;
            Enum.TryParse(singleOption, out formatOption);
            return formatOption;
        }

        private static string ExtractStringProperty(JToken fieldToken, string propertyName)
        {
            return fieldToken[propertyName]?.Value<string>();
        }

        private static int? ExtractIntegerProperty(JToken fieldToken, string propertyName)
        {
            var valueToken = fieldToken[propertyName];
            // A present property is read as a non-nullable int, so a JSON null here fails instead
            // of giving null. Only an absent property yields null.
            return valueToken?.Value<int>();
        }

        private static bool? ExtractBoolProperty(JToken fieldToken, string fieldName, bool? defaultValue = null)
        {
            // A JSON null and a missing property both fall back to defaultValue, which is false
            // only for systemField.
            return fieldToken[fieldName]?.Value<bool?>() ?? defaultValue;
        }
    }
}

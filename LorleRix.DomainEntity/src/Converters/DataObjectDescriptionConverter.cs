/*
 * Converts a DataObjectDescription to and from a JSON object with Newtonsoft.Json. WriteJson emits
 * the scalar properties in a fixed order and hands each collection to a private Write helper,
 * which leaves its property out when the collection is null or, for some sections, empty. ReadJson
 * loads the whole object into a JObject, and ReadDescription fills a new description by name, so
 * property order on input does not matter. Reading also accepts older property names
 * ("linkAttributes", "defaultViewColumnList", "defaultViewOrderColumnList") and falls back to
 * empty lists, false or null for missing optional sections.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters.DescriptionLinkAttributeConverter;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// Overrides the typed WriteJson/ReadJson hooks of EntityConverter; LoadSettings used when
    /// reading comes from that base.
    /// </summary>
    public class DataObjectDescriptionConverter : EntityConverter<DataObjectDescription>
    {
        /// <summary>
        /// Some properties are always written. Others are skipped when absent: hidden targets and
        /// search columns when null or empty, autoNumberField and tableSign when null or empty, and
        /// view columns, order columns, hierarchies and readonly rules only when null.
        /// </summary>
        protected override void WriteJson(JsonWriter writer, DataObjectDescription entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("displayNamePlural");
            writer.WriteValue(entity.DisplayNamePlural);

            writer.WritePropertyName("displayNameSingular");
            writer.WriteValue(entity.DisplayNameSingular);

            writer.WritePropertyName("dataObjectTypePermission");
            writer.WriteValue(entity.DataObjectTypePermission);

            writer.WritePropertyName("isUserSensitive");
            writer.WriteValue(entity.IsUserSensitive);

            writer.WritePropertyName("isTaggable");
            writer.WriteValue(entity.IsTaggable);

            writer.WritePropertyName("isLinkable");
            writer.WriteValue(entity.IsLinkable);

            writer.WritePropertyName("links");
            WriteLinkDescriptions(writer, entity.LinkDescriptions);

            writer.WritePropertyName("isAutoNumberEnabled");
            writer.WriteValue(entity.IsAutoNumberEnabled);

            // An empty list is left out entirely; ExtractHiddenTargetLinks turns a missing
            // property back into an empty list, so a round trip still gives an empty list.
            if (entity.HiddenTargetLinks != null && entity.HiddenTargetLinks.Any())
            {
                WriteHiddenLinkTargets(writer, entity.HiddenTargetLinks);
            }

            if (entity.SearchColumnNames != null && entity.SearchColumnNames.Any())
            {
                WriteSearchColumnNames(writer, entity.SearchColumnNames);
            }

            if (!string.IsNullOrEmpty(entity.AutoNumberField))
            {
                writer.WritePropertyName("autoNumberField");
                writer.WriteValue(entity.AutoNumberField.ToString());
            }

            if (!string.IsNullOrEmpty(entity.TableSign))
            {
                writer.WritePropertyName("tableSign");
                writer.WriteValue(entity.TableSign);
            }

            // Written unconditionally, so both parent sequences must be non-null or the foreach in
            // the helper throws; ReadDescription always supplies lists, empty when the JSON lacks
            // them.
            WritePrimaryLinkParents(writer, entity.PrimaryLinkParenTypeNames, entity.MandatoryPrimaryLinkParenTypeNames);

            WriteLinkHierarchies(writer, entity.LinkHierarchyDescriptions);

            WriteViewDisplayColumns(writer, entity.DefaultViewDisplayColumns);

            WriteViewOrderColumns(writer, entity.DefaultViewOrderColumns);

            WriteReadonlyColumnRules(writer, entity.ReadonlyColumnRules);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Only called with a non-null, non-empty sequence; WriteJson checks this first.
        /// </summary>
        private void WriteSearchColumnNames(JsonWriter writer, System.Collections.Generic.IEnumerable<FieldName> searchColumnNames)
        {
            writer.WritePropertyName("searchColumnNames");
            writer.WriteStartArray();
            foreach (var searchColumnName in searchColumnNames)
            {
                writer.WriteValue(searchColumnName);
            }

            writer.WriteEndArray();
        }

        private void WriteHiddenLinkTargets(JsonWriter writer, System.Collections.Generic.IEnumerable<ObjectTypeName> hiddenTargetLinks)
        {
            writer.WritePropertyName("hiddenTargetLinks");
            writer.WriteStartArray();
            foreach (var hiddenTargetLink in hiddenTargetLinks)
            {
                writer.WriteValue(hiddenTargetLink);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// A null list omits "defaultViewColumns"; an empty list writes an empty array. Width is
        /// written only when it has a value, and ExtractViewDisplayColumns reads a missing width
        /// back as null.
        /// </summary>
        private void WriteViewDisplayColumns(JsonWriter writer, System.Collections.Generic.IEnumerable<DisplayColumn> viewDisplayColumns)
        {
            if (viewDisplayColumns == null)
            {
                return;
            }

            writer.WritePropertyName("defaultViewColumns");
            writer.WriteStartArray();

            foreach (var viewDisplayColumn in viewDisplayColumns)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("name");
                writer.WriteValue(viewDisplayColumn.Field);

                if (viewDisplayColumn.Width != null)
                {
                    writer.WritePropertyName("width");
                    writer.WriteValue(viewDisplayColumn.Width.Value);
                }

                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// The direction is written with ToStringValue and read back with ToEnumValue, so the two
        /// extension methods must agree on the text for each SortOrderDirection value.
        /// </summary>
        private void WriteViewOrderColumns(JsonWriter writer, System.Collections.Generic.IEnumerable<SortOrderColumn> viewOrderColumns)
        {
            if (viewOrderColumns == null)
            {
                return;
            }

            writer.WritePropertyName("defaultViewOrderColumns");
            writer.WriteStartArray();

            foreach (var viewOrderColumn in viewOrderColumns)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("name");
                writer.WriteValue(viewOrderColumn.Field);

                writer.WritePropertyName("order");
                writer.WriteValue(viewOrderColumn.Direction.ToStringValue());

                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }


        /// <summary>
        /// Always writes the "links" shape, so a description read from the legacy "linkAttributes"
        /// property is written back under "links".
        /// </summary>
        private static void WriteLinkDescriptions(JsonWriter writer, ILinkDescriptions linkDescriptions)
        {
            var converter = new LinkDescriptionsConverter();
            converter.WriteJson(writer, linkDescriptions);
        }


        /// <summary>
        /// Produces {"primaryLinkParents": {"parentObjectTypes": [...],
        /// "mandatoryParentObjectTypes": [...]}}, the shape that GetPrimaryLinkParentsArray and
        /// GetMandatoryPrimaryLinkParentsArray look for.
        /// </summary>
        private void WritePrimaryLinkParents(JsonWriter writer, System.Collections.Generic.IEnumerable<ObjectTypeName> primaryLinkParentTypeNames, System.Collections.Generic.IEnumerable<ObjectTypeName> mandatoryPrimaryLinkParenTypeNames)
        {
            writer.WritePropertyName("primaryLinkParents");

            writer.WriteStartObject();
            writer.WritePropertyName("parentObjectTypes");
            writer.WriteStartArray();
            foreach (var primaryLinkParentTypeName in primaryLinkParentTypeNames)
            {
                writer.WriteValue(primaryLinkParentTypeName);
            }
            writer.WriteEndArray();

            writer.WritePropertyName("mandatoryParentObjectTypes");
            writer.WriteStartArray();
            foreach (var mandatoryPrimaryLinkParenTypeName in mandatoryPrimaryLinkParenTypeNames)
            {
                writer.WriteValue(mandatoryPrimaryLinkParenTypeName);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes an object, not an array: each hierarchy Id becomes a property name, and
        /// ReadLinkHierarchies uses that key as the Id again. Both name arrays are enumerated
        /// without a null check.
        /// </summary>
        private void WriteLinkHierarchies(JsonWriter writer, System.Collections.Generic.IEnumerable<LinkHierarchyDescription> linkHierarchies)
        {
            if (linkHierarchies == null)
            {
                return;
            }

            writer.WritePropertyName("linkHierarchies");
            writer.WriteStartObject();
            foreach (var linkHierarchyDescription in linkHierarchies)
            {
                writer.WritePropertyName(linkHierarchyDescription.Id);
                writer.WriteStartObject();

                writer.WritePropertyName("hierarchyObjectTypes");
                writer.WriteStartArray();
                foreach (var parentObjectType in linkHierarchyDescription.ParentObjectTypeNames)
                {
                    writer.WriteValue(parentObjectType);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("requiredParents");
                writer.WriteStartArray();
                foreach (var requiredParent in linkHierarchyDescription.RequiredParents)
                {
                    writer.WriteValue(requiredParent);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("transitiveLinkAttribute");
                writer.WriteValue(linkHierarchyDescription.TransitiveParentLinkAttribute);


                writer.WriteEndObject();
            }
            writer.WriteEndObject();
        }

        /// <summary>
        /// Each rule becomes {"name", "columns", "isReadonlyColumnName"}; CreateReadonlyColumnRule
        /// reads the same three keys.
        /// </summary>
        private void WriteReadonlyColumnRules(JsonWriter writer, System.Collections.Generic.IReadOnlyList<ReadonlyColumnRule> readonlyColumnRules)
        {
            if (readonlyColumnRules == null)
            {
                return;
            }

            writer.WritePropertyName("readonlyColumnRules");
            writer.WriteStartArray();
            foreach (var rule in readonlyColumnRules)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("name");
                writer.WriteValue(rule.Name);

                writer.WritePropertyName("columns");
                writer.WriteStartArray();
                foreach (var column in rule.Columns)
                {
                    writer.WriteValue(column);
                }
                writer.WriteEndArray();

                writer.WritePropertyName("isReadonlyColumnName");
                writer.WriteValue(rule.IsReadonlyColumnName);

                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads the whole object before mapping it, so properties can appear in any order.
        /// </summary>
        protected override DataObjectDescription ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var descriptionObject = JObject.Load(reader, LoadSettings);

            return ReadDescription(descriptionObject);
        }

        /// <summary>
        /// Works on an already loaded JObject. "dataObjectTypePermission" and "isUserSensitive" are
        /// indexed directly with no fallback, so input without them fails. The permission is cast
        /// from its integer with no range check, so 2 becomes (DataObjectTypePermission)2 even if
        /// no member has that value. isLinkable, isTaggable and isAutoNumberEnabled default to
        /// false when the property is missing.
        /// </summary>
        internal DataObjectDescription ReadDescription(JObject descriptionObject)
        {
            var entityDescription = new DataObjectDescription
            {
                DisplayNamePlural = descriptionObject.Value<string>("displayNamePlural"),
                DisplayNameSingular = descriptionObject.Value<string>("displayNameSingular"),
                DataObjectTypePermission =
                    (DataObjectTypePermission) descriptionObject["dataObjectTypePermission"].Value<int>(),
                IsUserSensitive = descriptionObject["isUserSensitive"].Value<bool>(),
                IsLinkable =  descriptionObject["isLinkable"] is JToken isLinkableToken ? isLinkableToken.Value<bool>() : false,
                IsTaggable = descriptionObject["isTaggable"] is JToken isTaggableToken ? isTaggableToken.Value<bool>() : false
            };

            entityDescription.LinkDescriptions = ExtractLinkAttributes(descriptionObject);

            entityDescription.PrimaryLinkParenTypeNames = ExtractPrimaryLinkParentTypeNames(descriptionObject);
            entityDescription.MandatoryPrimaryLinkParenTypeNames = ExtractMandatoryPrimaryLinkParentTypeNames(descriptionObject);

            // A missing "linkHierarchies" yields null rather than an empty list, so
            // WriteLinkHierarchies then leaves the property out.
            entityDescription.LinkHierarchyDescriptions =
                ReadLinkHierarchies(descriptionObject["linkHierarchies"]?.Value<JObject>());
            entityDescription.IsAutoNumberEnabled = descriptionObject["isAutoNumberEnabled"] is JToken isAutoNumberEnabledToken ? isAutoNumberEnabledToken.Value<bool>() : false;
            entityDescription.AutoNumberField = descriptionObject.Value<string>("autoNumberField");
            entityDescription.TableSign = descriptionObject.Value<string>("tableSign");

            entityDescription.DefaultViewDisplayColumns = ExtractViewDisplayColumns(descriptionObject);
            entityDescription.DefaultViewOrderColumns = ExtractViewOrderColumns(descriptionObject);

            entityDescription.HiddenTargetLinks = ExtractHiddenTargetLinks(descriptionObject);
            entityDescription.SearchColumnNames = ExtractSearchColumnNames(descriptionObject);
            entityDescription.ReadonlyColumnRules = ExtractReadonlyColumnRules(descriptionObject);


            return entityDescription;
        }

        /// <summary>
        /// Non-string items are dropped, e.g. ["name", 5, "code"] gives name and code. A missing or
        /// non-array property gives an empty list.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<FieldName> ExtractSearchColumnNames(JObject descriptionObject)
        {
            if (descriptionObject["searchColumnNames"] is JArray jsonColumnNamesArray)
                return jsonColumnNamesArray
                    .Where(item => item.Type == JTokenType.String)
                    .Select(item => (FieldName)item.Value<string>()).ToList();
            return Array.Empty<FieldName>();
        }

        /// <summary>
        /// Like ExtractSearchColumnNames, but each name is trimmed, e.g. " Account " becomes
        /// "Account".
        /// </summary>
        private static System.Collections.Generic.IReadOnlyList<ObjectTypeName> ExtractHiddenTargetLinks(JObject descriptionObject)
        {
            if (descriptionObject["hiddenTargetLinks"] is JArray jsonHiddenTargetLinks)
                return jsonHiddenTargetLinks.Where(item => item.Type == JTokenType.String).Select(item => (ObjectTypeName)item.Value<string>().Trim()).ToList();
            return Array.Empty<ObjectTypeName>();
        }

        /// <summary>
        /// "links" wins when both properties are present; "linkAttributes" is read only as a
        /// fallback, and with neither an empty LinkDescriptions is returned.
        /// </summary>
        private LinkDescriptions ExtractLinkAttributes(JObject jObject)
        {
            if (jObject["links"] != null)
            {
                var links = jObject["links"].Value<JObject>();
                LinkDescriptionsConverter converter = new LinkDescriptionsConverter();
                return converter.ReadJson(links);
            }

            if (jObject["linkAttributes"] != null)
            {
                var linkAttributes = jObject["linkAttributes"].Value<JObject>();
                var converter = CreateProperLinkAttributeConverter(linkAttributes);
                
                return converter.ReadJson(linkAttributes);
            }
            return new LinkDescriptions();

        }

        /// <summary>
        /// Picks the reader by the shape of the first property value: an array selects
        /// OpenDescriptionLinkAttributeJsonConverter, anything else selects
        /// GwDescriptionLinkAttributeJsonConverter. An empty object gives null from FirstOrDefault,
        /// which is not a JArray, so it selects the Gw converter.
        /// </summary>
        private static IDescriptionLinkAttributeJsonConverter CreateProperLinkAttributeConverter(JObject jObject)
        {

            return jObject.Values().FirstOrDefault() is JArray
                ? (IDescriptionLinkAttributeJsonConverter) new OpenDescriptionLinkAttributeJsonConverter()
                : (IDescriptionLinkAttributeJsonConverter) new GwDescriptionLinkAttributeJsonConverter();



        }

        /// <summary>
        /// Uses each token's ToString, so unlike the search columns non-string items are kept, e.g.
        /// 5 becomes "5". A missing section gives an empty list, never null.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ObjectTypeName> ExtractPrimaryLinkParentTypeNames(JObject jObject)
        {
            var result = new System.Collections.Generic.List<ObjectTypeName>();

            var primaryLinkParentsArray = GetPrimaryLinkParentsArray(jObject);
            if (primaryLinkParentsArray != null)
            {
                foreach (var parent in primaryLinkParentsArray)
                {
                    result.Add(parent.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when "primaryLinkParents" is missing or its "parentObjectTypes" is missing
        /// or not an array.
        /// </summary>
        private static JArray GetPrimaryLinkParentsArray(JObject jObject)
        {
            var primaryLinkParentsObject = jObject["primaryLinkParents"]?.Value<JObject>();
            if (primaryLinkParentsObject == null)
                return null;
            primaryLinkParentsObject.TryGetValue("parentObjectTypes", out var parentObjectTypes);
            return parentObjectTypes as JArray;
        }

        /// <summary>
        /// Same conversion as ExtractPrimaryLinkParentTypeNames, applied to
        /// "mandatoryParentObjectTypes".
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ObjectTypeName> ExtractMandatoryPrimaryLinkParentTypeNames(JObject jObject)
        {
            var result = new System.Collections.Generic.List<ObjectTypeName>();

            var primaryLinkParentsArray = GetMandatoryPrimaryLinkParentsArray(jObject);
            if (primaryLinkParentsArray != null)
            {
                foreach (var parent in primaryLinkParentsArray)
                {
                    result.Add(parent.ToString());
                }
            }

            return result;
        }
        private static JArray GetMandatoryPrimaryLinkParentsArray(JObject jObject)
        {
            var primaryLinkParentsObject = jObject["primaryLinkParents"]?.Value<JObject>();
            if (primaryLinkParentsObject == null)
                return null;
            primaryLinkParentsObject.TryGetValue("mandatoryParentObjectTypes", out var parentObjectTypes);
            return parentObjectTypes as JArray;
        }

        /// <summary>
        /// Null input gives null, not an empty list. Entries whose value is not a JSON object are
        /// skipped. The local helper returns a deferred query that keeps only string items, and an
        /// empty sequence when the token is not an array.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<LinkHierarchyDescription> ReadLinkHierarchies(JObject linkHierarchiesJObject)
        {
            System.Collections.Generic.IEnumerable<ObjectTypeName> ReadObjectTypeNameArray(JToken jArrayToken) => jArrayToken is JArray jArray
                ? jArray.Where(token => token.Type == JTokenType.String)
                    .Select(token => (ObjectTypeName)token.Value<string>())
                : Enumerable.Empty<ObjectTypeName>();

            if (linkHierarchiesJObject == null) return null;
            var result = new System.Collections.Generic.List<LinkHierarchyDescription>();

            foreach (var jsonLeap in linkHierarchiesJObject)
            {
                if (jsonLeap.Value?.Type == JTokenType.Object)
                {
                    var hierarchyId = jsonLeap.Key;
                    var hierarchyObjectTypes = ReadObjectTypeNameArray(jsonLeap.Value["hierarchyObjectTypes"]);
                    var requiredParents = ReadObjectTypeNameArray(jsonLeap.Value["requiredParents"]);
                    var transitiveLinkAttribute = jsonLeap.Value["transitiveLinkAttribute"]?.Value<string>();

                    var linkLeapDescription = new LinkHierarchyDescription(hierarchyId, hierarchyObjectTypes, requiredParents, transitiveLinkAttribute);
                    result.Add(linkLeapDescription);
                }
            }

            return result;
        }

        private System.Collections.Generic.IReadOnlyList<DisplayColumn> ExtractViewDisplayColumns(JObject descriptionObject)
        {
            // The current name takes precedence over the legacy "defaultViewColumnList". With
            // neither present the result is null, not empty, so WriteViewDisplayColumns omits the
            // property.
            var columnDescriptions = descriptionObject["defaultViewColumns"]?.Value<JArray>() ?? descriptionObject["defaultViewColumnList"]?.Value<JArray>();
            if (columnDescriptions == null)
                return null;

            var result = new System.Collections.Generic.List<DisplayColumn>();
            foreach (var jToken in columnDescriptions)
            {
                var name = jToken["name"]?.Value<string>();
                // Entries with a missing or empty name are skipped rather than producing a column
                // without a field.
                if (!string.IsNullOrEmpty(name))
                {
                    var fieldName = (FieldName)name;
                    var width = jToken["width"]?.Value<int?>();
                    result.Add(new DisplayColumn(fieldName, width));
                }
            }

            return result;
        }

        private System.Collections.Generic.IReadOnlyList<SortOrderColumn> ExtractViewOrderColumns(JObject descriptionObject)
        {
            // Same name fallback as the display columns, but every entry is kept, even one without
            // "name". A missing "order" short-circuits the ?. chain and yields
            // default(SortOrderDirection).
            var columnDescriptions = descriptionObject["defaultViewOrderColumns"]?.Value<JArray>() ?? descriptionObject["defaultViewOrderColumnList"]?.Value<JArray>();
            if (columnDescriptions == null)
                return null;

            var result = new System.Collections.Generic.List<SortOrderColumn>();
            foreach (var jToken in columnDescriptions)
            {
                var sortColumn = new SortOrderColumn
                {
                    Field = (FieldName)jToken["name"]?.Value<string>(),
                    Direction = jToken["order"]?.Value<string>().ToEnumValue<SortOrderDirection>() ?? default(SortOrderDirection)
                };
                result.Add(sortColumn);
            }

            return result;
        }
        
        /// <summary>
        /// A missing property gives an empty array, so WriteReadonlyColumnRules writes an empty
        /// array back rather than omitting it.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<ReadonlyColumnRule> ExtractReadonlyColumnRules(JObject descriptionObject)
        {
            var readonlyColumnRulesArray = descriptionObject["readonlyColumnRules"]?.Value<JArray>();

            return readonlyColumnRulesArray?.Select(CreateReadonlyColumnRule).ToArray() ?? Array.Empty<ReadonlyColumnRule>();
        }


        /// <summary>
        /// Missing keys become null values: name and isReadonlyColumnName as null strings, columns
        /// as a null array. isReadonlyColumnName is read as a string, whatever JSON type was
        /// written.
        /// </summary>
        private ReadonlyColumnRule CreateReadonlyColumnRule(JToken readonlyColumnRuleObject)
        {

            var name = readonlyColumnRuleObject["name"]?.Value<string>();
            var columnNamesArray = readonlyColumnRuleObject["columns"]?.Value<JArray>();
            FieldName[] columns = columnNamesArray?.Select(token => (FieldName)token.Value<string>()).ToArray();
            var isReadonlyColumnName = readonlyColumnRuleObject["isReadonlyColumnName"]?.Value<string>();

            return new ReadonlyColumnRule(name, columns, isReadonlyColumnName);
        }

    }
}

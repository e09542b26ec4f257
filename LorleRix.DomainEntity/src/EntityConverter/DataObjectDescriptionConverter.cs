/*
 * Serializes and deserializes DataObjectDescription as a JSON object with camel-case property
 * names. WriteJson emits a fixed core of properties and adds the optional ones only when they
 * carry data. ReadJson loads the whole object into a JObject, and ReadDescription rebuilds the
 * description by name lookup, filling defaults for anything absent. Links go through
 * LinkDescriptionsConverter in both directions; on reading, a "linkAttributes" member is a
 * fallback, and its shape picks one of two DescriptionLinkAttributeConverter readers. Because
 * reading looks properties up by name, the order WriteJson uses does not matter to ReadJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class DataObjectDescriptionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // value must be a non-null DataObjectDescription: another type fails this cast, and
            // null fails at the first property read.
            var description = (DataObjectDescription)value;
            writer.WriteStartObject();

            writer.WritePropertyName("displayNamePlural");
            writer.WriteValue(description.DisplayNamePlural);

            writer.WritePropertyName("displayNameSingular");
            writer.WriteValue(description.DisplayNameSingular);

            writer.WritePropertyName("dataObjectTypePermission");
            // Boxing to object sends the enum through WriteValue(object), which writes its
            // underlying number; ReadDescription reads it back with Value<int>() and casts it to
            // the enum.
            writer.WriteValue((object)description.DataObjectTypePermission);

            writer.WritePropertyName("isUserSensitive");
            writer.WriteValue(description.IsUserSensitive);

            writer.WritePropertyName("isTaggable");
            writer.WriteValue(description.IsTaggable);

            writer.WritePropertyName("isLinkable");
            writer.WriteValue(description.IsLinkable);

            writer.WritePropertyName("links");
            // links is written even when empty, so every description written here is read back
            // through the "links" branch of ExtractLinkAttributes.
            WriteLinkDescriptions(writer, description.LinkDescriptions);

            writer.WritePropertyName("isAutoNumberEnabled");
            writer.WriteValue(description.IsAutoNumberEnabled);

            // Null or empty collections are left out entirely; on reading, the absent property
            // becomes an empty sequence, so the round trip yields an empty sequence either way.
            if (description.HiddenTargetLinks != null && description.HiddenTargetLinks.Any())
            {
                WriteHiddenLinkTargets(writer, description.HiddenTargetLinks);
            }

            if (description.SearchColumnNames != null && description.SearchColumnNames.Any())
            {
                WriteSearchColumnNames(writer, description.SearchColumnNames);
            }

            // autoNumberField is written only when the field name's string form is non-empty.
            if (!String.IsNullOrEmpty((string)description.AutoNumberField))
            {
                writer.WritePropertyName("autoNumberField");
                writer.WriteValue(description.AutoNumberField.ToString());
            }

            if (!String.IsNullOrEmpty(description.TableSign))
            {
                writer.WritePropertyName("tableSign");
                writer.WriteValue(description.TableSign);
            }

            // primaryLinkParents is written every time, with both arrays present even when empty;
            // both sequences must be non-null because WritePrimaryLinkParents enumerates them
            // without a check.
            WritePrimaryLinkParents(
                writer,
                description.PrimaryLinkParenTypeNames,
                description.MandatoryPrimaryLinkParenTypeNames);


            // Unlike the other optional members, a non-null but empty array is still written, as
            // defaultViewOrderColumns: [].
            this.WriteViewOrderColumns(writer, description.DefaultViewOrderColumns);

            writer.WriteEndObject();
        }

        private void WriteSearchColumnNames(JsonWriter writer, IEnumerable<FieldName> searchColumnNames)
        {
            writer.WritePropertyName("searchColumnNames");
            writer.WriteStartArray();
            foreach (var searchColumnName in searchColumnNames)
            {
                writer.WriteValue((string)searchColumnName);
            }
            writer.WriteEndArray();
        }

        private void WriteHiddenLinkTargets(JsonWriter writer, IEnumerable<ObjectTypeName> hiddenTargetLinks)
        {
            writer.WritePropertyName("hiddenTargetLinks");
            writer.WriteStartArray();
            foreach (var hiddenTargetLink in hiddenTargetLinks)
            {
                writer.WriteValue((string)hiddenTargetLink);
            }
            writer.WriteEndArray();
        }

        private void WriteViewOrderColumns(JsonWriter writer, SortOrderColumn[] viewOrderColumns)
        {
            // A null array omits the property, and ExtractViewOrderColumns turns the absent
            // property back into null rather than an empty array.
            if (viewOrderColumns == null)
            {
                return;
            }
            writer.WritePropertyName("defaultViewOrderColumns");
            writer.WriteStartArray();
            foreach (var viewOrder in viewOrderColumns)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("name");
                writer.WriteValue((string)viewOrder.Field);
                writer.WritePropertyName("order");
                // Direction is written with ToStringValue and read back in ExtractViewOrderColumns
                // with ToEnumValue, so the two must map the same strings.
                writer.WriteValue(viewOrder.Direction.ToStringValue());
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// A new LinkDescriptionsConverter writes the links value in place; the caller has already
        /// written the property name.
        /// </summary>
        private static void WriteLinkDescriptions(JsonWriter writer, ILinkDescriptions linkDescriptions)
        {
            var linkDescriptionsConverter = new LinkDescriptionsConverter();
            linkDescriptionsConverter.WriteJson(writer, linkDescriptions);
        }

        private void WritePrimaryLinkParents(JsonWriter writer, IEnumerable<ObjectTypeName> primaryLinkParentTypeNames, IEnumerable<ObjectTypeName> mandatoryPrimaryLinkParenTypeNames)
        {
            writer.WritePropertyName("primaryLinkParents");
            writer.WriteStartObject();
            writer.WritePropertyName("parentObjectTypes");
            writer.WriteStartArray();
            foreach (var objectTypeName in primaryLinkParentTypeNames)
            {
                writer.WriteValue((string)objectTypeName);
            }
            writer.WriteEndArray();
            writer.WritePropertyName("mandatoryParentObjectTypes");
            writer.WriteStartArray();
            foreach (var objectTypeName in mandatoryPrimaryLinkParenTypeNames)
            {
                writer.WriteValue((string)objectTypeName);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null description instead of an empty one; any other token must
            // be an object, as JObject.Load requires.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var descriptionObject = JObject.Load(reader);

            return ReadDescription(descriptionObject, serializer);
        }

        internal DataObjectDescription ReadDescription(JObject descriptionObject, JsonSerializer serializer)
        {
            // Only dataObjectTypePermission and isUserSensitive are indexed without ?., so they
            // must be present. The three flags read with ?. default to false, and the string
            // members come back null when their key is missing.
            var description = new DataObjectDescription
            {
                DisplayNamePlural = descriptionObject.Value<string>("displayNamePlural"),
                DisplayNameSingular = descriptionObject.Value<string>("displayNameSingular"),
                DataObjectTypePermission = (DataObjectTypePermission)descriptionObject["dataObjectTypePermission"].Value<int>(),
                IsUserSensitive = descriptionObject["isUserSensitive"].Value<bool>(),
                IsLinkable = descriptionObject["isLinkable"]?.Value<bool>() ?? false,
                IsTaggable = descriptionObject["isTaggable"]?.Value<bool>() ?? false,
                LinkDescriptions = ExtractLinkAttributes(descriptionObject),
                PrimaryLinkParenTypeNames = ExtractPrimaryLinkParentTypeNames(descriptionObject),
                MandatoryPrimaryLinkParenTypeNames = ExtractMandatoryPrimaryLinkParentTypeNames(descriptionObject),
                IsAutoNumberEnabled = descriptionObject["isAutoNumberEnabled"]?.Value<bool>() ?? false,
                AutoNumberField = (FieldName)descriptionObject.Value<string>("autoNumberField"),
                TableSign = descriptionObject.Value<string>("tableSign"),
                DefaultViewOrderColumns = ExtractViewOrderColumns(descriptionObject["defaultViewOrderColumns"]?.Value<JArray>()),
                HiddenTargetLinks = ExtractHiddenTargetLinks(descriptionObject),
                SearchColumnNames = ExtractSearchColumnNames(descriptionObject),
            };
            return description;
        }

        private IEnumerable<FieldName> ExtractSearchColumnNames(JObject descriptionObject)
        {
            descriptionObject.TryGetValue("searchColumnNames", out var searchColumnNamesToken);
            // A missing key and a present non-array value are both treated as having no search
            // columns and give an empty list.
            if (!(searchColumnNamesToken is JArray searchColumnNamesJArray))
            {
                return new List<FieldName>();
            }
            // Select is lazy, so the names are produced from the JArray each time the result is
            // enumerated; each token's ToString gives the text of a string element.
            return searchColumnNamesJArray.Select(token => (FieldName) token.ToString());
        }

        private static IEnumerable<ObjectTypeName> ExtractHiddenTargetLinks(JObject descriptionObject)
        {
            // Each name is trimmed, so " A " is read as "A"; a missing key gives an empty
            // sequence.
            return descriptionObject["hiddenTargetLinks"]?.ToObject<IEnumerable<string>>()
                                                        ?.Select(linkType => (ObjectTypeName) linkType.Trim())
                   ?? Enumerable.Empty<ObjectTypeName>();
        }

        private LinkDescriptions ExtractLinkAttributes(JObject jObject)
        {
            // links takes precedence: when both links and linkAttributes exist, linkAttributes is
            // ignored.
            if (jObject["links"] != null)
            {
                var linksObject = jObject["links"].Value<JObject>();
                var converter = new LinkDescriptionsConverter();
                return converter.ReadJson(linksObject);
            }
            // The linkAttributes object is inspected once to choose a reader and then passed whole
            // to that reader.
            if (jObject["linkAttributes"] != null)
            {
                var linkAttributesObject = jObject["linkAttributes"].Value<JObject>();

                return CreateProperLinkAttributeConverter(linkAttributesObject).ReadJson(linkAttributesObject);
            }

            // With neither member present, the result is an empty LinkDescriptions rather than
            // null.
            return new LinkDescriptions();
        }

        private static DescriptionLinkAttributeConverter.IDescriptionLinkAttributeJsonConverter CreateProperLinkAttributeConverter(JObject jObject)
        {
            // The choice rests only on the first property value. An array selects
            // OpenDescriptionLinkAttributeJsonConverter; anything else selects
            // GwDescriptionLinkAttributeJsonConverter, including an empty object, whose
            // FirstOrDefault is null.
            if (jObject.Values().FirstOrDefault() is JArray)
            {
                return new DescriptionLinkAttributeConverter.OpenDescriptionLinkAttributeJsonConverter();
            }

            return new DescriptionLinkAttributeConverter.GwDescriptionLinkAttributeJsonConverter();
        }

        /// <summary>
        /// Reads primaryLinkParents.parentObjectTypes into a new list, turning each element's
        /// ToString into an ObjectTypeName; a missing wrapper object or a non-array member gives an
        /// empty list.
        /// </summary>
        private IEnumerable<ObjectTypeName> ExtractPrimaryLinkParentTypeNames(JObject jObject)
        {
            var primaryLinkParentTypeNames = new List<ObjectTypeName>();
            var primaryLinkParentsArray = GetPrimaryLinkParentsArray(jObject);
            if (primaryLinkParentsArray != null)
            {
                foreach (var primaryLinkParentObject in primaryLinkParentsArray)
                {
                    primaryLinkParentTypeNames.Add((ObjectTypeName)primaryLinkParentObject.ToString());
                }
            }

            return primaryLinkParentTypeNames;
        }

        private static JArray GetPrimaryLinkParentsArray(JObject jObject)
        {
            var primaryLinkParentsObject = jObject["primaryLinkParents"]?.Value<JObject>();

            if (primaryLinkParentsObject == null)
            {
                return null;
            }

            // TryGetValue leaves the out value null when the key is missing, and the as cast turns
            // a non-array value into null too, so callers see a single null case.
            primaryLinkParentsObject.TryGetValue("parentObjectTypes", out var parentObjectTypes);

            return parentObjectTypes as JArray;
        }

        /// <summary>
        /// Mirrors ExtractPrimaryLinkParentTypeNames, but reads
        /// primaryLinkParents.mandatoryParentObjectTypes; the two lists are read independently of
        /// each other.
        /// </summary>
        private IEnumerable<ObjectTypeName> ExtractMandatoryPrimaryLinkParentTypeNames(JObject jObject)
        {
            var primaryLinkParentTypeNames = new List<ObjectTypeName>();
            var primaryLinkParentsArray = GetMandatoryPrimaryLinkParentsArray(jObject);
            if (primaryLinkParentsArray != null)
            {
                foreach (var primaryLinkParentObject in primaryLinkParentsArray)
                {
                    primaryLinkParentTypeNames.Add((ObjectTypeName)primaryLinkParentObject.ToString());
                }
            }

            return primaryLinkParentTypeNames;
        }

        private static JArray GetMandatoryPrimaryLinkParentsArray(JObject jObject)
        {
            var primaryLinkParentsObject = jObject["primaryLinkParents"]?.Value<JObject>();

            if (primaryLinkParentsObject == null)
            {
                return null;
            }

            primaryLinkParentsObject.TryGetValue("mandatoryParentObjectTypes", out var primaryLinkParentsObjectValue);

            return primaryLinkParentsObjectValue as JArray;
        }

        private SortOrderColumn[] ExtractViewOrderColumns(JArray viewOrderColumnArray)
        {
            // Null here means the property was absent, and returning null lets
            // WriteViewOrderColumns omit it again.
            if (viewOrderColumnArray == null)
            {
                return null;
            }
            var columns = new List<SortOrderColumn>();
            foreach (var viewColumnObject in viewOrderColumnArray)
            {
                // A missing order falls back to default(SortOrderDirection); a present order
                // string is converted by ToEnumValue.
                columns.Add(new SortOrderColumn
                {
                    Field = (FieldName)viewColumnObject["name"]?.Value<string>(),
                    Direction = viewColumnObject["order"]?.Value<string>().ToEnumValue<SortOrderDirection>() ?? default(SortOrderDirection),
                });
            }
            return columns.ToArray();
        }

        /// <summary>
        /// This is an exact type comparison, so a type derived from DataObjectDescription is not
        /// claimed by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(DataObjectDescription) == objectType;
        }
    }
};

/*
 * Turns a JSON array of link records into a LinkTableObjectList that accepts two record layouts. A
 * record with a "fields" object is read from upper-case keys without roles. Any other object is
 * read from camelCase top-level keys, with roles and attribute taken from nested "key" values.
 * Records missing any of the two GUIDs or the two object types are dropped, as are non-object
 * array items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelreRa.Extensions;

namespace LorleRix.DomainEntity.Converters
{
    public class LinkTableObjectListConverter : EntityConverter<LinkTableObjectList>
    {
        protected override LinkTableObjectList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // A root that is not an array, such as an object or a scalar, gives an empty list
            // instead of an error.
            if (!(JToken.Load(reader, EntityConverter.LoadSettings) is JArray rootJArray))
            {
                return new LinkTableObjectList(Enumerable.Empty<LinkTableObject>());
            }

            return new LinkTableObjectList(ReadLinks(rootJArray));
        }

        private IEnumerable<LinkTableObject> ReadLinks(JArray rootJArray)
        {
            foreach (var linkToken in rootJArray)
            {
                if (!(linkToken is JObject linkJObject))
                {
                    continue;
                }

                // The presence of "fields" alone picks the layout; its value is passed on as a
                // plain token.
                LinkTableObject linkTableObject = linkJObject.TryGetValue("fields", out JToken fieldsJObject)
                    ? ReadGwLink(fieldsJObject)
                    : ReadOpenLink(linkJObject);

                if (linkTableObject == null) continue;

                yield return linkTableObject;
            }
        }

        private LinkTableObject ReadGwLink(JToken fieldsJObject)
        {
            var guid1 = fieldsJObject["GGUID1"]?.Value<string>();
            var objectType1 = fieldsJObject["OBJECTTYPE1"]?.Value<string>();
            var guid2 = fieldsJObject["GGUID2"]?.Value<string>();
            var objectType2 = fieldsJObject["OBJECTTYPE2"]?.Value<string>();

            // Requires all four identifiers; returning null makes ReadLinks skip the record.
            if (guid1 == null || guid2 == null || objectType1 == null || objectType2 == null) return null;

            var attribute = fieldsJObject["ATTRIBUTE"]?.Value<string>() ?? string.Empty;

            // When ToEnumValue yields null, for example because "LINKDIRECTION" is missing, the
            // direction falls back to the enum's default value.
            var direction = (fieldsJObject["LINKDIRECTION"]?.Value<string>()).ToEnumValue<LinkTableDirection?>() ?? default(LinkTableDirection);

            return LinkTableObject.CreateExact((ObjectTypeName)objectType1, (GUID)guid1, (ObjectTypeName)objectType2, (GUID)guid2, attribute, direction);
        }

        private LinkTableObject ReadOpenLink(JObject linkJObject)
        {
            string ReadRole(JToken roleJToken)
            {
                // A role counts only when it is an object carrying "key"; a plain string role or a
                // missing role gives null.
                if (roleJToken == null || roleJToken.Type != JTokenType.Object) return null;
                var roleKeyJToken = roleJToken["key"];
                if (roleKeyJToken == null) return null;
                return roleKeyJToken.Value<string>();
            }

            var guid1 = linkJObject["gguid1"]?.Value<string>();
            var objectType1 = linkJObject["objectType1"]?.Value<string>();
            var guid2 = linkJObject["gguid2"]?.Value<string>();
            var objectType2 = linkJObject["objectType2"]?.Value<string>();

            if (guid1 == null || guid2 == null || objectType1 == null || objectType2 == null) return null;


            // The attribute is nested, as in {"attribute":{"key":"x"}} giving "x"; any missing
            // level gives an empty string, as in the "fields" layout.
            var attribute = (linkJObject["attribute"]?["key"]?.Value<string>()) ?? string.Empty;

            var direction = (linkJObject["linkDirection"]?.Value<string>()).ToEnumValue<LinkTableDirection?>() ?? default(LinkTableDirection);

            var role1 = ReadRole(linkJObject["role1"]);
            var role2 = ReadRole(linkJObject["role2"]);

            return LinkTableObject.CreateExact((ObjectTypeName)objectType1, (GUID)guid1, role1, (ObjectTypeName)objectType2, (GUID)guid2, role2, attribute, direction);
        }
    }
}

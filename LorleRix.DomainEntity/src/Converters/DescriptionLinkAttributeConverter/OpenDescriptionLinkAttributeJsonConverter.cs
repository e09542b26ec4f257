/*
 * Reads link attribute descriptions from a JSON object whose property names are object type names
 * and whose values are arrays of link entries. ReadJson hands the whole object to
 * ExtractByObjectType, which collects one list per object type into a LinkDescriptions;
 * ExtractLinkAttributes turns each array entry into one LinkDescription.
 */
namespace LorleRix.DomainEntity.Converters.DescriptionLinkAttributeConverter
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json.Linq;

    using LorleRix.DomainEntity.Description;

    public class OpenDescriptionLinkAttributeJsonConverter : IDescriptionLinkAttributeJsonConverter
    {
        public bool CanRead => true;

        public bool CanConvert(Type objectType)
        {
            return objectType == typeof(LinkDescriptions);
        }

        public LinkDescriptions ReadJson(JObject reader)
        {
            return ExtractByObjectType(reader);
        }

        private LinkDescriptions ExtractByObjectType(JObject jObject)
        {
            var linkDescriptions = new LinkDescriptions();

            // Each top-level property becomes one SetDescriptions call, with the property name
            // cast to ObjectTypeName.
            foreach (var objectTypeSection in jObject)
            {
                linkDescriptions.SetDescriptions((ObjectTypeName)objectTypeSection.Key, ExtractLinkAttributes(objectTypeSection));
            }

            return linkDescriptions;
        }

        private static List<LinkDescription> ExtractLinkAttributes(KeyValuePair<string, JToken> objectTypeSection)
        {
            var linkDescriptions = new List<LinkDescription>();

            // The casts to JArray here and to JObject below throw InvalidCastException if a
            // section is not an array of objects.
            foreach (var objDesc in (JArray)objectTypeSection.Value)
            {
                string linkAttribute = string.Empty;
                string linkAttributeDisplayname = string.Empty;
                // Used when an entry has no LinkDirection key.
                string linkDirection = "BIDIRECTIONAL";

                foreach (var innerProp in (JObject)objDesc)
                {
                    string key = innerProp.Key;
                    if (key == "Semantics")
                    {
                        continue;
                    }

                    // Of the remaining keys, LinkDirection sets the direction; any other key names
                    // the attribute, and its value is the display name. If an entry has several
                    // such keys, the last one wins; with none, both stay empty. Example:
                    // {"COMPANY": "Company", "LinkDirection": "LEFT_TO_RIGHT"} gives attribute
                    // COMPANY, display name Company and direction LEFT_TO_RIGHT.
                    if (key == "LinkDirection")
                    {
                        linkDirection = (string)innerProp.Value;
                    }
                    else
                    {
                        linkAttribute = innerProp.Key;
                        linkAttributeDisplayname = (string)innerProp.Value;
                    }
                }

                linkDescriptions.Add(new LinkDescription
                                         {
                                             LinkAttribute = linkAttribute,
                                             LinkAttributeDisplayName = linkAttributeDisplayname,
                                             Roles =
                                                new[]
                                                    {
                                                        new LinkRoleDescription
                                                            {
                                                                // Each description gets exactly one role, and both
                                                                // sides of it reuse the attribute's display name.
                                                                LeftRoleDisplayName = linkAttributeDisplayname,
                                                                RightRoleDisplayName = linkAttributeDisplayname
                                                            }
                                                    },
                                             LinkDirection = linkDirection
                                         });
            }

            return linkDescriptions;
        }
    }
}

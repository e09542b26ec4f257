/*
 * Builds LinkDescriptions from a JSON object keyed by object type name, where each type holds an
 * array of link entries. ReadJson walks the type sections, and ExtractLinkAttributes turns each
 * array element into one LinkDescription. That description's single role uses the same value for
 * both LeftRole and RightRole.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.EntityConverter.DescriptionLinkAttributeConverter
{
    public class OpenDescriptionLinkAttributeJsonConverter : IDescriptionLinkAttributeJsonConverter
    {
        public bool CanRead => true;

        public bool CanConvert(Type objectType)
        {
            return typeof(LinkDescriptions) == objectType;
        }

        public LinkDescriptions ReadJson(JObject reader)
        {
            return ExtractByObjectType(reader);
        }

        private LinkDescriptions ExtractByObjectType(JObject jObject)
        {
            LinkDescriptions linkDescriptions = new LinkDescriptions();

            foreach (KeyValuePair<string, JToken> objectTypeSection in jObject)
            {
                linkDescriptions.SetDescriptions((ObjectTypeName)objectTypeSection.Key, ExtractLinkAttributes(objectTypeSection));
            }
            return linkDescriptions;
        }

        private static List<LinkDescription> ExtractLinkAttributes(KeyValuePair<string, JToken> objectTypeSection)
        {
            List<LinkDescription> descriptions = new List<LinkDescription>();

            // The section value must be a JArray of objects, and each element yields exactly one
            // description.
            foreach (JToken linkAttributeSection in ((JArray)objectTypeSection.Value))
            {
                string linkAttributeName = string.Empty;
                string linkAttributeValue = string.Empty;
                // Kept when an entry has no LinkDirection key.
                string linkDirection = "BIDIRECTIONAL";

                foreach (KeyValuePair<string, JToken> section in (JObject)linkAttributeSection)
                {
                    string sectionKey = section.Key;
                    switch (sectionKey)
                    {
                        case "Semantics":
                            break;
                        case "LinkDirection":
                            linkDirection = (string)section.Value;
                            break;
                        // Any key other than Semantics and LinkDirection names the attribute. If
                        // an entry has several such keys the last one wins; if it has none, the
                        // name and role stay empty.
                        default:
                            linkAttributeName = section.Key;
                            linkAttributeValue = (string)section.Value;
                            break;
                    }
                }

                // Example: {"OWNER": "Manager", "LinkDirection": "X"} gives LinkAttribute OWNER,
                // LeftRole and RightRole Manager, and direction X.
                descriptions.Add(
                    new LinkDescription
                    {
                        LinkAttribute = linkAttributeName,
                        Roles =
                            new[] { new LinkRoleDescription() {LeftRole = linkAttributeValue, RightRole = linkAttributeValue }},
                        LinkDirection = linkDirection
                    });
            }
            return descriptions;
        }

    }
}

/*
 * Turns a JSON object keyed by object type name into LinkDescriptions. Each type's value is itself
 * an object that maps link attribute names to one role string. ReadJson walks the type sections
 * and hands each one to ExtractLinkAttributes, then stores the resulting list under that type
 * name. Only RightRole is filled in; LeftRole and LinkDirection keep whatever defaults
 * LinkDescription gives them.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.EntityConverter.DescriptionLinkAttributeConverter
{
    public class GwDescriptionLinkAttributeJsonConverter : IDescriptionLinkAttributeJsonConverter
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

            // Each section value must be a JObject, or the cast throws. For example, {"A": "R"}
            // yields one description with LinkAttribute A and a single role whose RightRole is R.
            foreach (KeyValuePair<string, JToken> linkAttributeSection in ((JObject)objectTypeSection.Value))
            {
                descriptions.Add(
                    new LinkDescription
                    {
                        LinkAttribute = linkAttributeSection.Key,
                        Roles = new LinkRoleDescription[] { new LinkRoleDescription() { RightRole = (string)linkAttributeSection.Value } }
                    });
            }
            return descriptions;
        }

    }
}

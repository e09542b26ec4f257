/*
 * Turns a JSON object keyed by object type into a LinkDescriptions value. Each top-level property
 * becomes one SetDescriptions call, and each of its inner properties becomes a LinkDescription
 * whose key is the link attribute and whose string value is its only right role.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.Converters.DescriptionLinkAttributeConverter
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
            foreach (var objectTypeSection in jObject)
            {
                linkDescriptions.SetDescriptions(objectTypeSection.Key, ExtractLinkAttributes(objectTypeSection));
            }
            return linkDescriptions;
        }

        private static List<LinkDescription> ExtractLinkAttributes(KeyValuePair<string, JToken> objectTypeSection)
        {
            List<LinkDescription> linkAttributes = new List<LinkDescription>();
            // Each section value must be a JSON object or the cast throws; e.g. {"A":{"B":"R"}}
            // gives section A one description with attribute B and one role whose RightRole is R.
            foreach (var linkAttribute in (JObject)objectTypeSection.Value)
            {
                linkAttributes.Add(new LinkDescription
                {
                    LinkAttribute = linkAttribute.Key,
                    Roles = new[] { new LinkRoleDescription { RightRole = (string)linkAttribute.Value } }
                });
            }
            return linkAttributes;
        }
    }
}

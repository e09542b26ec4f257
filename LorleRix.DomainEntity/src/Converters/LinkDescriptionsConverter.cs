/*
 * Converts between a JSON object that maps each object type name to an array of link descriptions
 * and the in-memory LinkDescriptions collection, in both directions. ReadJson walks the object's
 * properties and hands each array to a lazy iterator that builds one LinkDescription per JSON
 * object. WriteJson emits the same shape but always uses one naming scheme: cardinality goes under
 * the Type1/Type2 keys and roles go under "rolePairs". Anything it writes therefore reads back
 * through the Type1/Type2 and rolePairs branches of ReadLinkDescription.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.Converters
{
    public class LinkDescriptionsConverter
    {
        /// <summary>
        /// Builds the collection one property at a time, using the property key as the object type
        /// name and the property value as that type's list of descriptions.
        /// </summary>
        public LinkDescriptions ReadJson(JObject linksJObject)
        {
            var linkTypes = new LinkDescriptions();
            foreach (var objectTypeLinks in linksJObject)
            {
                // ReadLinkDescriptions is an iterator, so its parsing runs only when
                // SetDescriptions, or whoever later holds the sequence, enumerates it.
                linkTypes.SetDescriptions((ObjectTypeName)objectTypeLinks.Key, ReadLinkDescriptions(objectTypeLinks.Value));
            }

            return linkTypes;
        }

        private IEnumerable<LinkDescription> ReadLinkDescriptions(JToken linkDescriptionsToken)
        {
            // A null token gives a null Type, which also differs from Array, so a missing or
            // non-array value yields an empty sequence instead of throwing.
            if (linkDescriptionsToken?.Type != JTokenType.Array) yield break;
            if (!(linkDescriptionsToken is JArray linkDescriptionArray)) yield break;
            foreach (var linkDescriptionToken in linkDescriptionArray)
            {
                // Entries that are not JSON objects, such as strings or nulls inside the array,
                // are skipped silently.
                if (!(linkDescriptionToken is JObject linkDescriptionObject)) continue;
                yield return ReadLinkDescription(linkDescriptionObject);
            }
        }

        /// <summary>
        /// Reads the scalar fields first, then cardinality, then roles; a missing "deactivated"
        /// becomes false and missing string fields stay null.
        /// </summary>
        private LinkDescription ReadLinkDescription(JObject linkDescriptionObject)
        {
            var linkDescription = new LinkDescription()
            {
                LinkAttribute = linkDescriptionObject["linkAttribute"]?.Value<string>(),
                LinkAttributeDisplayName = linkDescriptionObject["linkAttributeDisplayName"]?.Value<string>(),
                LinkDirection = linkDescriptionObject["linkDirection"]?.Value<string>(),
                Deactivated = linkDescriptionObject["deactivated"]?.Value<bool>() ?? false,
            };
            // Two cardinality spellings are accepted, and source/target wins when both are
            // present; if neither left-side key exists, both cardinality properties keep whatever
            // value the new object started with.
            if (linkDescriptionObject["cardinalitySourceUnbounded"] != null)
            {
                linkDescription.CardinalityLeftUnbounded = linkDescriptionObject["cardinalitySourceUnbounded"]?.Value<bool?>() ?? false;
                // Only the left key decides the branch, so a missing or JSON-null right key still
                // reads as false within the chosen scheme.
                linkDescription.CardinalityRightUnbounded = linkDescriptionObject["cardinalityTargetUnbounded"]?.Value<bool?>() ?? false;
            }
            else if (linkDescriptionObject["cardinalityType1Unbounded"] != null)
            {
                linkDescription.CardinalityLeftUnbounded = linkDescriptionObject["cardinalityType1Unbounded"]?.Value<bool?>() ?? false;
                linkDescription.CardinalityRightUnbounded = linkDescriptionObject["cardinalityType2Unbounded"]?.Value<bool?>() ?? false;
            }

            // A "rolePairs" array is used only when the value really is an array; any other value,
            // or no value, falls to the single source/target pair below.
            if (linkDescriptionObject["rolePairs"] is JArray rolePairs)
            {
                var list = new List<LinkRoleDescription>();
                foreach (var rolePairObject in rolePairs)
                {
                    // Non-object items are dropped, so an empty or all-invalid array yields an
                    // empty role list rather than null.
                    if (rolePairObject is JObject rolePairJson)
                    {
                        list.Add(
                            new LinkRoleDescription()
                            {
                                LeftRole = rolePairJson["role1"]?.Value<string>(),
                                LeftRoleDisplayName = rolePairJson["role1DisplayValue"]?.Value<string>(),
                                RightRole = rolePairJson["role2"]?.Value<string>(),
                                RightRoleDisplayName = rolePairJson["role2DisplayValue"]?.Value<string>(),
                            }
                        );
                    }
                }

                linkDescription.Roles = list;
            }
            else
            {
                // This form has no display names, so the single pair leaves both display-name
                // properties null; for {"sourceRole":"a","targetRole":"b"} the result is one pair
                // with LeftRole "a" and RightRole "b".
                var sourceRole = linkDescriptionObject["sourceRole"]?.Value<string>();
                var targetRole = linkDescriptionObject["targetRole"]?.Value<string>();
                var roleDescription = new LinkRoleDescription
                {
                    LeftRole = sourceRole,
                    RightRole = targetRole,
                };
                linkDescription.Roles = new LinkRoleDescription[]
                {
                    roleDescription
                };
            }

            return linkDescription;
        }

        /// <summary>
        /// Writes one property per object type, using its name cast to string, whose value is the
        /// array produced by WriteLinkDescriptions.
        /// </summary>
        public void WriteJson(JsonWriter writer, ILinkDescriptions linkDescriptions)
        {
            writer.WriteStartObject();
            foreach (var linkDescription in linkDescriptions)
            {
                var objectTypeName = linkDescription.Key;
                writer.WritePropertyName((string)objectTypeName);
                WriteLinkDescriptions(writer, linkDescription.Value);
            }
            writer.WriteEndObject();
        }

        private void WriteLinkDescriptions(JsonWriter writer, IEnumerable<LinkDescription> linkDescriptions)
        {
            writer.WriteStartArray();
            foreach (var linkDescription in linkDescriptions)
            {
                WriteLinkDescription(writer, linkDescription);
            }
            writer.WriteEndArray();
        }

        private void WriteLinkDescription(JsonWriter writer, LinkDescription linkDescription)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("linkAttribute");
            writer.WriteValue(linkDescription.LinkAttribute);
            writer.WritePropertyName("linkAttributeDisplayName");
            writer.WriteValue(linkDescription.LinkAttributeDisplayName);
            writer.WritePropertyName("linkDirection");
            writer.WriteValue(linkDescription.LinkDirection);
            writer.WritePropertyName("deactivated");
            writer.WriteValue(linkDescription.Deactivated);
            // Cardinality is always written under the Type1/Type2 names, even if it was read from
            // the source/target keys.
            writer.WritePropertyName("cardinalityType1Unbounded");
            writer.WriteValue(linkDescription.CardinalityLeftUnbounded);
            writer.WritePropertyName("cardinalityType2Unbounded");
            writer.WriteValue(linkDescription.CardinalityRightUnbounded);
            writer.WritePropertyName("rolePairs");
            writer.WriteStartArray();
            // A null role list still writes one role object with all four values null, so
            // "rolePairs" is never an empty array in that case.
            if (linkDescription.Roles == null)
            {
                WriteLinkRoleDescription(writer, new LinkRoleDescription());
            }
            else
            {
                foreach (var roleDescription in linkDescription.Roles)
                {
                    WriteLinkRoleDescription(writer, roleDescription);
                }
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes all four keys every time; null role strings are written as JSON nulls instead of
        /// being left out.
        /// </summary>
        private void WriteLinkRoleDescription(JsonWriter writer, LinkRoleDescription linkRoleDescription)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("role1");
            writer.WriteValue(linkRoleDescription.LeftRole);
            writer.WritePropertyName("role1DisplayValue");
            writer.WriteValue(linkRoleDescription.LeftRoleDisplayName);
            writer.WritePropertyName("role2");
            writer.WriteValue(linkRoleDescription.RightRole);
            writer.WritePropertyName("role2DisplayValue");
            writer.WriteValue(linkRoleDescription.RightRoleDisplayName);
            writer.WriteEndObject();
        }
    }
}

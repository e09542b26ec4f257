/*
 * Converts between LinkDescriptions and a JSON object whose property names are object type names
 * and whose values are arrays of link description objects. ReadJson visits each property,
 * ReadLinkDescriptions filters the array down to its object entries, and ReadLinkDescription maps
 * fields, cardinality flags and role pairs. WriteJson follows the same nesting downward through
 * WriteLinkDescriptions, WriteLinkDescription and WriteLinkRoleDescription. Reading accepts two
 * spellings of the cardinality keys and two role layouts, but writing emits only the
 * "cardinalityType1/2Unbounded" and "rolePairs" forms, so reading and then writing turns the other
 * forms into these.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.EntityConverter {
  /// <summary>
  /// LinkDescription is a JSON object.
  /// </summary>
  public class LinkDescriptionsConverter {
    /// <summary>
    /// Reads a LinkDescription JObject. Calls <see cref="ReadLinkDescriptions"/> for every link description which is added to the result collection.
    /// </summary>
    /// <param name="linksJObject">The links JObject.</param>
    public LinkDescriptions ReadJson(JObject linksJObject)
    {
      LinkDescriptions result = new LinkDescriptions();
      foreach (var property in linksJObject) {
        // ReadLinkDescriptions is an iterator, so the tokens for this type are parsed only when
        // the returned sequence is enumerated, not during this loop.
        result.SetDescriptions((ObjectTypeName)property.Key, ReadLinkDescriptions(property.Value));
      }
      return result;
    }
    
    private IEnumerable<LinkDescription> ReadLinkDescriptions(JToken linkDescriptionsToken)
    {
      // A missing token, a JSON null or any non-array value yields an empty sequence instead of
      // throwing.
      if (linkDescriptionsToken?.Type == JTokenType.Array) {
        var linkDescriptions = linkDescriptionsToken as JArray;
        if (linkDescriptions == null) yield break;
        foreach (JToken child in linkDescriptions) {
          // Array entries that are not objects, such as strings or numbers, are skipped without
          // error.
          var linkDescription = child as JObject;
          if(linkDescription != null)
            yield return ReadLinkDescription(linkDescription);
        }
      }
    }

    private LinkDescription ReadLinkDescription(JObject linkDescriptionObject)
    {
      // Missing string keys leave the properties null, and a missing "deactivated" key becomes
      // false.
      var result = new LinkDescription
      {
        LinkAttribute = linkDescriptionObject["linkAttribute"]?.Value<string>(),
        LinkAttributeDisplayName = linkDescriptionObject["linkAttributeDisplayName"]?.Value<string>(),
        LinkDirection = linkDescriptionObject["linkDirection"]?.Value<string>(),
        Deactivated = linkDescriptionObject["deactivated"]?.Value<bool>() ?? false
                           ,
      };
      // Only the first key of each spelling decides which pair is read. For example,
      // {"cardinalitySourceUnbounded": true} with no target key gives Left true and Right false.
      // If neither first key is present, both flags keep the values LinkDescription gives them.
      if (linkDescriptionObject["cardinalitySourceUnbounded"] != null)
      {
        result.CardinalityLeftUnbounded = linkDescriptionObject["cardinalitySourceUnbounded"]?.Value<bool?>() ?? false;
        result.CardinalityRightUnbounded = linkDescriptionObject["cardinalityTargetUnbounded"]?.Value<bool?>() ?? false;
      }
      else if (linkDescriptionObject["cardinalityType1Unbounded"] != null) {
        result.CardinalityLeftUnbounded = linkDescriptionObject["cardinalityType1Unbounded"]?.Value<bool?>() ?? false;
        result.CardinalityRightUnbounded = linkDescriptionObject["cardinalityType2Unbounded"]?.Value<bool?>() ?? false;
      }

      // Only a JSON array here counts as the rolePairs layout. Each object entry becomes one
      // LinkRoleDescription, non-object entries are skipped, and an empty array gives an empty
      // Roles list.
      if (linkDescriptionObject["rolePairs"] is JArray roles) {
        var rolePairs = new List<LinkRoleDescription>();
        foreach (var role in roles) {
          var roleObject = role as JObject;
          if (roleObject == null) continue;
          var rolePair = new LinkRoleDescription {
            LeftRole = roleObject["role1"]?.Value<string>(),
            LeftRoleDisplayName = roleObject["role1DisplayValue"]?.Value<string>(),
            RightRole = roleObject["role2"]?.Value<string>(),
            RightRoleDisplayName = roleObject["role2DisplayValue"]?.Value<string>()
          };
          rolePairs.Add(rolePair);
        }
        result.Roles = rolePairs;
      }
      else {
        // In the source/target layout there are no display names. Even when both keys are absent,
        // Roles still holds one pair whose roles are null.
        string sourceRole = linkDescriptionObject["sourceRole"]?.Value<string>();
        string targetRole = linkDescriptionObject["targetRole"]?.Value<string>();
        var rolePair = new LinkRoleDescription { LeftRole = sourceRole, RightRole = targetRole };
        result.Roles = new[] { rolePair };
      }

      return result;
    }

    /// <summary>
    /// Writes all the given link descriptions in a JSON representation
    /// </summary>
    /// <param name="writer">JsonWriter for the representation</param>
    /// <param name="linkDescriptions">The descriptions to write</param>
    public void WriteJson(JsonWriter writer, ILinkDescriptions linkDescriptions) {
      writer.WriteStartObject();
      foreach (var typeDescriptionPair in linkDescriptions) {
        writer.WritePropertyName((string)typeDescriptionPair.Key);
        WriteLinkDescriptions(writer, typeDescriptionPair.Value);
      }
      writer.WriteEndObject();
    }

    private void WriteLinkDescriptions(JsonWriter writer, IEnumerable<LinkDescription> linkDescriptions) {
      writer.WriteStartArray();
      foreach (var linkDescription in linkDescriptions) {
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
      // The Type1/Type2 key names are written even when the description was read from the
      // Source/Target spelling.
      writer.WritePropertyName("cardinalityType1Unbounded");
      writer.WriteValue(linkDescription.CardinalityLeftUnbounded);
      writer.WritePropertyName("cardinalityType2Unbounded");
      writer.WriteValue(linkDescription.CardinalityRightUnbounded);
      writer.WritePropertyName("rolePairs");
      writer.WriteStartArray();
      // A null Roles still writes one pair with all values null, which reads back as one pair. An
      // empty Roles writes an empty array.
      if (linkDescription.Roles == null) {
        WriteLinkRoleDescription(writer, new LinkRoleDescription());
      }
      else {
        foreach (var role in linkDescription.Roles) {
          WriteLinkRoleDescription(writer, role);
        }
      }
      writer.WriteEndArray();
      writer.WriteEndObject();
    }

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

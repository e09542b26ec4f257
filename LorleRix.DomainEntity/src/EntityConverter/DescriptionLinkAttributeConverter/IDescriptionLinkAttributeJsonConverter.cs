/*
 * Contract for reading link descriptions from an already parsed JObject; both the object-map and
 * array-based readers implement it.
 */
using Newtonsoft.Json.Linq;
using System;
using LorleRix.DomainEntity.Description;

namespace LorleRix.DomainEntity.EntityConverter.DescriptionLinkAttributeConverter
{
    public interface IDescriptionLinkAttributeJsonConverter
    {
        bool CanRead { get; }

        bool CanConvert(Type objectType);

        LinkDescriptions ReadJson(JObject reader);
    }
}

namespace LorleRix.DomainEntity.Converters.DescriptionLinkAttributeConverter
{
    using System;

    using Newtonsoft.Json.Linq;

    using LorleRix.DomainEntity.Description;

    /// <summary>
    /// Extracts the link attribute descriptions from a JSON object
    /// </summary>
    public interface IDescriptionLinkAttributeJsonConverter
    {
        /// <summary>
        /// Reports whether this converter can read.
        /// </summary>
        bool CanRead { get; }

        bool CanConvert(Type objectType);

        LinkDescriptions ReadJson(JObject reader);
    }
}

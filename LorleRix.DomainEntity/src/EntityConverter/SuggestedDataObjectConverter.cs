using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a <see cref="JObject"/> to a <see cref="DataObject"/>.
    /// </summary>
    public class SuggestedDataObjectConverter : XrmObjectConverterBase<IDataObject>
    {
        /// <summary>
        /// Creates a new <see cref="DataObject"/> instance.
        /// </summary>
        /// <param name="jObject">The <see cref="JObject"/> that should be converted.</param>
        /// <returns>A new <see cref="DataObject"/> instance.</returns>
        protected override IDataObject CreateXrmObject(JObject jObject)
        {
            // The record type comes from the "type" property; a missing property throws.
            return new DataObject((ObjectTypeName)jObject["type"]!.Value<string>());
        }
    }
}

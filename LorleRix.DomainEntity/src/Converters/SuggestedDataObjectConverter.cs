/*
 * Supplies the item factory for the object converter base, building a DataObject typed by the JSON
 * "type" string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class SuggestedDataObjectConverter : XrmObjectConverterBase<IDataObject>
    {
        protected override IDataObject CreateXrmObject(JObject jObject)
        {
            return new DataObject((ObjectTypeName)jObject["type"].Value<string>());
        }
    }
}

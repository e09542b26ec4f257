/*
 * Picks the list helper from the JSON's shape. An object means a rows wrapper; an array whose
 * first element has a types key means the array-wrapped rows form.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmList
{
    public sealed class XrmObjectListConverterHelperFactory
    {
        public IXrmObjectListConverterHelper CreateHelper(JToken json)
        {
            if (json is JObject)
            {
                return new OpenCustomQueryXrmObjectListConverterHelper();
            }

            var jArray = json as JArray;
            // An empty array, or one whose first element lacks types, falls through to the plain
            // helper.
            if (jArray.HasValues && ((JObject)jArray[0])["types"] != null)
            {
                return new GwCustomQueryXrmObjectListConverterHelper();
            }

            return new NormalXrmObjectListConverterHelper();
        }
    }
}

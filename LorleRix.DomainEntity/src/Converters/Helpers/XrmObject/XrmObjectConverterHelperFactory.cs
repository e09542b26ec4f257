/*
 * Chooses the object helper by shape: an object without a "fields" property is read as a flat
 * custom-query row, and any other object as the standard shape.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmObject
{
    public sealed class XrmObjectConverterHelperFactory
    {
        public IXrmObjectConverterHelper CreateHelper(JObject json)
        {
            if (json["fields"] == null)
            {
                return new CustomQueryXrmObjectConverterHelper();
            }
            return new NormalXrmObjectConverterHelper();
        }
    }
}

/*
 * Chooses the record helper per object: a missing fields property selects the flat custom query
 * form, otherwise the standard nested form is used.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmObject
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

/*
 * Reuses DataObjectConverter except that each created object is a DossierDataObject; the JObject
 * argument is not consulted.
 */
using LorleRix.DomainEntity.Converters;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class DossierDataObjectConverter : DataObjectConverter
    {
        protected override IDataObject CreateXrmObject(JObject jObject)
        {
            return new DossierDataObject();
        }
    }
}

/*
 * Reads and writes UvzCompanyInfo through the shared object converter, starting each read from an
 * empty instance.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class UvzCompanyInfoConverter : XrmObjectConverterBase<UvzCompanyInfo>
    {
        protected override UvzCompanyInfo CreateXrmObject(JObject jObject)
        {
            return new UvzCompanyInfo();
        }
    }
}

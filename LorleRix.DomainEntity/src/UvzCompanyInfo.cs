using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Company data from the company register lookup, as fields. Serialised through
    /// UvzCompanyInfoConverter.
    /// </summary>
    [JsonConverter(typeof(UvzCompanyInfoConverter))]
    public class UvzCompanyInfo : XrmObject
    {
    }
}

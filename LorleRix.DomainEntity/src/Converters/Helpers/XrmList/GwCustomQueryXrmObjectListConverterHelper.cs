using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmList
{
    public sealed class GwCustomQueryXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            // GWROWS is a command for retrieving rows from the previous (GW)query, hence we need ((JArray)originalJson)[0].
            return (JArray)((JArray)originalJson)[0]["rows"];
        }
    }
}

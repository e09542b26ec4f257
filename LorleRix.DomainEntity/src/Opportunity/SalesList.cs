using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters.Opportunity;

namespace LorleRix.DomainEntity.Opportunity
{
    /// <summary>
    /// A named sales list. Serialised through SalesListConverter.
    /// </summary>
    [JsonConverter(typeof(SalesListConverter))]
    public class SalesList : ISalesList
    {
        public ObjectTypeName ObjectTypeName { get; }

        public string GGUID { get; }

        public string Name { get; }

        public SalesList(ObjectTypeName objectTypeName, GUID guid, string name)
        {
            ObjectTypeName = objectTypeName;
            GGUID = guid;
            Name = name;
        }
    }

    /// <summary>
    /// Type, id and ETag of a sales list as the server reports them after a save.
    /// </summary>
    public class SalesListTag : DataObjectTag
    {
        public SalesListTag(ObjectTypeName objectTypeName, GUID gguid, string eTag)
            : base(objectTypeName, gguid, eTag)
        {
        }
    }
}

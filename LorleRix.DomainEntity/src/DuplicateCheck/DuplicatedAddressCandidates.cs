using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.DuplicateCheck
{
    /// <summary>
    /// The records the server finds as possible duplicates of an address (the answer of the
    /// address duplicates call); read like any list of data objects.
    /// </summary>
    [JsonConverter(typeof(DuplicatedAddressCandidatesConverter))]
    public class DuplicatedAddressCandidates : DataObjectList
    {
        public DuplicatedAddressCandidates(IEnumerable<IDataObject> dataObjects) : base(dataObjects)
        {
        }
    }

    public class DuplicatedAddressCandidatesConverter : XrmObjectListConverterBase<IDataObject, DuplicatedAddressCandidates>
    {
        protected override DuplicatedAddressCandidates CreateList(IEnumerable<IDataObject> items)
        {
            return new DuplicatedAddressCandidates(items);
        }

        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            return new DataObjectConverter();
        }
    }
}

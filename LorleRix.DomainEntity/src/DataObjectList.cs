/*
 * A list of data objects with its own JSON converter that can be filled from an array or a
 * sequence.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(DataObjectListConverter))]
    public class DataObjectList : XrmObjectList<IDataObject>, IDataObjectList
    {
        public DataObjectList(params IDataObject[] dataObject)
        {
            AddRange(dataObject);
        }

        public DataObjectList(IEnumerable<IDataObject> dataObjects)
        {
            // A null sequence leaves the list empty instead of being passed on to AddRange.
            if (dataObjects != null)
                AddRange(dataObjects);
        }
    }
}

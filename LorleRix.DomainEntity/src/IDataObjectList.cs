/*
 * Contract for a growable collection of IDataObject items that callers fill one at a time with
 * AddObject or several at once with AddRange, then enumerate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Serialised through DataObjectListConverter.
    /// </summary>
    [JsonConverter(typeof(DataObjectListConverter))]
    public interface IDataObjectList : IXrmObjectList<IDataObject>, IEnumerable<IDataObject>
    {
        void AddObject(IDataObject xrmObject);

        void AddRange(IEnumerable<IDataObject> xrmObjects);
    }
}

/*
 * Contract for a growable collection of IViewObject items that callers fill one at a time with
 * AddObject or several at once with AddRange, then enumerate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Serialised through ViewObjectListConverter.
    /// </summary>
    [JsonConverter(typeof(ViewObjectListConverter))]
    public interface IViewObjectList : IXrmObjectList<IViewObject>, IEnumerable<IViewObject>
    {
        void AddObject(IViewObject xrmObject);

        void AddRange(IEnumerable<IViewObject> xrmObjects);
    }
}

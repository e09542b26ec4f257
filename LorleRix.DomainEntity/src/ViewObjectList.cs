/*
 * A list of views, serialised through ViewObjectListConverter, filled from the given sequence in
 * its order; a null sequence leaves it empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(ViewObjectListConverter))]
    public class ViewObjectList : XrmObjectList<IViewObject>, IViewObjectList
    {
        public ViewObjectList(IEnumerable<IViewObject> viewObjects)
        {
            if (viewObjects != null)
                AddRange(viewObjects);
        }
    }
}

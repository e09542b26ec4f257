/*
 * Plugs view objects into the generic list converter: each element goes through a new
 * ViewObjectConverter, and the results are wrapped in a ViewObjectList.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Converters
{
    public class ViewObjectListConverter : XrmObjectListConverterBase<IViewObject, IViewObjectList>
    {
        protected override XrmObjectConverterBase<IViewObject> GetConverter()
        {
            return new ViewObjectConverter();
        }

        protected override IViewObjectList CreateList(IEnumerable<IViewObject> items)
        {
            return new ViewObjectList(items);
        }
    }
}

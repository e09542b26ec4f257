/*
 * Plugs view objects into the generic list converter, supplying a fresh ViewObjectConverter for
 * elements and an empty ViewObjectList to fill.
 */
using LorleRix.DomainEntity;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class ViewObjectListConverter: XrmObjectListConverterBase<IViewObject, IViewObjectList>
    {
        protected override XrmObjectConverterBase<IViewObject> GetConverter()
        {
            return new ViewObjectConverter();
        }

        protected override IViewObjectList GetMassData()
        {
            return new ViewObjectList();
        }
    }
}

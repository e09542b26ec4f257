/*
 * Supplies XrmObjectListConverterBase with the list factory and element converter, so IDataObject
 * lists go through DataObjectConverter and read back as DataObjectList.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Converters
{
    public class DataObjectListConverter : XrmObjectListConverterBase<IDataObject, IDataObjectList>
    {
        protected override IDataObjectList CreateList(IEnumerable<IDataObject> items)
        {
            return new DataObjectList(items);
        }

        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            return new DataObjectConverter();
        }
    }
}

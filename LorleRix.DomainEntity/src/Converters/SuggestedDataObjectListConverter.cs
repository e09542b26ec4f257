/*
 * Fills the two hooks of the list converter base: a SuggestedDataObjectConverter for single items
 * and a SuggestedDataObjectList to wrap the items.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Converters
{
    public class SuggestedDataObjectListConverter : XrmObjectListConverterBase<IDataObject, IDataObjectList>
    {
        protected override IDataObjectList CreateList(IEnumerable<IDataObject> items)
        {
            return new SuggestedDataObjectList(items);
        }

        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            return new SuggestedDataObjectConverter();
        }
    }
}

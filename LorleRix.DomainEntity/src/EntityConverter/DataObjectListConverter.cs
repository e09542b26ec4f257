/*
 * Supplies the base list converter with a new DataObjectList to fill and a DataObjectConverter for
 * its elements.
 */
namespace LorleRix.DomainEntity.EntityConverter
{
    public class DataObjectListConverter : XrmObjectListConverterBase<IDataObject, IDataObjectList>
    {
        protected override IDataObjectList GetMassData()
        {
            return new DataObjectList();
        }
        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            return new DataObjectConverter();
        }
    }
}

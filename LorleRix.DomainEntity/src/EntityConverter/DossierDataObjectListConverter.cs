/*
 * Same list conversion as DataObjectListConverter, but it collects into a DossierDataObjectList
 * and converts elements with DossierDataObjectConverter.
 */
namespace LorleRix.DomainEntity.EntityConverter
{
    public class DossierDataObjectListConverter : DataObjectListConverter
    {
            protected override IDataObjectList GetMassData()
            {
                return new DossierDataObjectList();
            }

            protected override XrmObjectConverterBase<IDataObject> GetConverter()
            {
                return new DossierDataObjectConverter();
            }
        }
}

using System.Collections.Generic;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// Reads and writes a list of dossier items, each through DossierDataObjectConverter.
    /// </summary>
    public class DossierDataObjectListConverter : XrmObjectListConverterBase<IDataObject, IDataObjectList>
    {
        protected override IDataObjectList CreateList(IEnumerable<IDataObject> items)
        {
            return new DossierDataObjectList(items);
        }

        protected override XrmObjectConverterBase<IDataObject> GetConverter()
        {
            return new global::LorleRix.DomainEntity.EntityConverter.DossierDataObjectConverter();
        }
    }
}

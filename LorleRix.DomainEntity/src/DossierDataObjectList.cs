/*
 * A data object list with a separate JSON converter for dossier items. Like its base, it is filled
 * from an array or from a sequence that may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(DossierDataObjectListConverter))]
    public class DossierDataObjectList : DataObjectList
    {
        public DossierDataObjectList(params IDataObject[] dataObject) : base()
        {
            AddRange(dataObject);
        }

        public DossierDataObjectList(IEnumerable<IDataObject> dataObjects) : base()
        {
            if (dataObjects != null)
                AddRange(dataObjects);
        }
    }
}

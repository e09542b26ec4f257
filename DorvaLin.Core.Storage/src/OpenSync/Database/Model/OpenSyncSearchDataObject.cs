using System.Collections.Generic;
using System.Linq;
using SQLite;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Table(TableName)]
    public class OpenSyncSearchDataObject
    {
        public const string TableName = "dataobject_search";
        public const string IdColumn = "id";
        public const string SearchColumn = "searchFields";

        public OpenSyncSearchDataObject()
        {
        }

        public OpenSyncSearchDataObject(IDataObject dataObject, IEnumerable<FieldName> searchFields)
        {
            // Values are joined with spaces in the given field order; an absent field (a record made
            // on the device has only the fields set on it) counts as empty.
            string fields = string.Join(" ", searchFields.Select(searchField => dataObject.GetField(searchField)));
            // The Id is GGUID, then an underscore, then the type name. Guid and ObjectTypeName
            // split it on '_', so they assume neither part holds an underscore.
            Id = $"{dataObject.GGUID}_{dataObject.ObjectTypeName}";
            SearchFields = fields;
        }

        [Column(IdColumn)]
        public string Id
        {
            get;
            set;
        }

        [Ignore]
        public string ObjectTypeName => Id.Split('_')[1];

        [Ignore]
        public string Guid => Id.Split('_')[0];

        [Column(SearchColumn)]
        public string SearchFields
        {
            get;
            set;
        }
    }
}

/*
 * Fetches the recently used records of an object type as a DataObjectList. An optional field list
 * and a where-string go into query parameters. The where-string is derived from the Query filter,
 * first processed by the modifier service and then serialized, and the result is cached.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/recent/list")]
    [QueryParameter("fields", "{FieldsAsList}")]
    [QueryParameter("where-string", "{WhereString}")]
    public class GetRecentlyUsedDataObjectListRestCall : XrmRestCall<DataObjectList>
    {
        private readonly IQueryModifierService _queryModifierService;
        private readonly IQueryFilterSerializer _queryFilterSerializer;
        /// <summary>
        /// Holds the filter source, and the where-string cached in _whereString is derived from it.
        /// </summary>
        private Query _query;
        private string _whereString;
        private string ObjectType { get; }
        public IReadOnlyCollection<FieldName> Fields { get; set; }

        public Query Query
        {
            get => _query;
            set
            {
                // Setting a new query clears the cached where-string so that the next read
                // rebuilds it from the new filter.
                _whereString = null;
                _query = value;
            }
        }

        /// <summary>
        /// A null field list gives an empty string, and otherwise the field names are joined with
        /// commas.
        /// </summary>
        private string FieldsAsList => Fields == null ? string.Empty : string.Join(",", Fields);

        public string WhereString
        {
            get
            {
                // Without a query there is no where-string, and null is returned before either
                // service is used.
                if (_query == null)
                {
                    return null;
                }

                // A cached value is returned at once, so the modifier and serializer run only once
                // per assigned query.
                if (_whereString != null)
                {
                    return  _whereString;
                }
                
                var processedFilter = _queryModifierService.ProcessFilter(_query.Filter, ObjectType);
                // The processed filter is serialized for this object type with null as the second
                // argument.
                _whereString = _queryFilterSerializer.Serialize(processedFilter, null, ObjectType);
                return _whereString;
            }
        }


        public GetRecentlyUsedDataObjectListRestCall(IQueryModifierService queryModifierService, IQueryFilterSerializer queryFilterSerializer, string objectType)
        {
            ObjectType = objectType;
            _queryModifierService = queryModifierService;
            _queryFilterSerializer = queryFilterSerializer;
        }
    }
}

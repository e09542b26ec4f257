/*
 * Exposes a mass-data context item to web app script through interop methods for metadata, paged
 * loading and aggregates. LoadAsync turns an arbitrary start row and page size into one or two
 * aligned page requests against the context item, then trims and joins the results. Aggregates go
 * through AggregateAsync, which only works when the context item also supports aggregation. Every
 * lookup of the object type definition goes through the repository with the context item's object
 * type, and a missing definition yields undefined or rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.OpenSqlFilter;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    public class WebAppMassDataObjectContextItem : WebAppContextItem<IMassDataContextItemWithStatelessLoading>
    {
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        /// <summary>
        /// Kept as the concrete interface type so that AggregateAsync can test it for aggregation
        /// support.
        /// </summary>
        private readonly IMassDataContextItemWithStatelessLoading _contextItem;

        public override WebAppContextItemType Type => WebAppContextItemType.MassData;
        public override bool Valid => true;

        [WebAppInteropObjectProperty("objectTypeName")]
        public string ObjectTypeName => _contextItem.ObjectType.Name;

        internal WebAppMassDataObjectContextItem(IWebAppDataFactory webAppDataFactory, IWebAppInteropEventFactory webAppInteropEventFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFieldResolverService fieldResolverService, IWebAppFieldValueFormatter webAppFieldValueFormatter, string name, IMassDataContextItemWithStatelessLoading contextItem) : base(webAppInteropEventFactory, name, contextItem)
        {
            _webAppDataFactory = webAppDataFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _contextItem = contextItem;
        }

        [WebAppInteropObjectMethod("getMetadata")]
        public Task<object> GetMetadataAsync()
        {
            // An unknown object type gives undefined to the caller instead of throwing.
            if (!TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition))
                return Task.FromResult<object>(WebAppInteropValues.Undefined);

            return Task.FromResult<object>(_webAppDataFactory.CreateObjectTypeMetaData(objectTypeDefinition));
        }

        [WebAppInteropObjectMethod("load")]
        public async Task<object> LoadAsync(FieldName[] fieldNames, int from, int pageSize, string where = null, bool includeSummary = false)
        {
            // A zero page size would divide by zero below, so invalid ranges return undefined.
            if (from < 0 || pageSize <= 0)
                return WebAppInteropValues.Undefined;

            if (!TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition))
                return WebAppInteropValues.Undefined;

            Query query = null;
            // The raw where text becomes the filter root with no parameter nodes; a null or empty
            // string leaves the query null, meaning no filter.
            if (!string.IsNullOrEmpty(where))
            {
                query = new Query()
                {
                    Filter = new OpenSqlExpressionRootNode(where, Enumerable.Empty<IOpenSqlNode>()),
                };
            }

            // Offset is from modulo pageSize and items is the count left in that aligned page.
            // Example: from 10 and pageSize 8 give offset 2 and items 6.
            int offset = from - ((from / pageSize) * pageSize);
            int items = pageSize - offset;

            IEnumerable<ICoreDataObject> objects;
            // Summary fields are loaded too, but the response is given the caller's original field
            // list.
            FieldName[] resolvedFieldNames = ResolveFieldNames(objectTypeDefinition, fieldNames, includeSummary);
            objects = await LoadPageAsync(resolvedFieldNames, from, pageSize, items, query, true);
            // A request not aligned to pageSize spans two aligned pages. For from 10 and pageSize
            // 8, the second call starts at 16 and fetches the remaining 2 rows.
            if (offset > 0)
            {
                var firstPart = objects;
                var secondPart = await LoadPageAsync(resolvedFieldNames, from + items, pageSize, offset, query, false);

                objects = firstPart.Concat(secondPart);
            }

            return new WebAppMassDataResponse(_webAppFieldValueFormatter, _webAppDataFactory, objects.ToArray(), objectTypeDefinition, fieldNames, includeSummary);
        }

        /// <summary>
        /// Without a summary the caller's names are used unchanged. Otherwise the database fields
        /// referenced by the summary configuration are merged in, with duplicates removed.
        /// </summary>
        private FieldName[] ResolveFieldNames(IObjectTypeDefinition objectTypeDefinition, FieldName[] fieldNames, bool includeSummary)
        {
            if (!includeSummary)
                return fieldNames;

            var summaryFields = _fieldResolverService
                .ResolveDatabaseFields(objectTypeDefinition.ObjectType, SummaryConfiguration.Create(objectTypeDefinition).ReferencedFields);

            return summaryFields
                .Union(fieldNames)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Chooses the smallest page size that still holds the needed items and whose page contains
        /// the start row, then requests that page with the zero-based index plus one. The first
        /// part keeps the tail of the page and the second part keeps its head. Example: offset 10,
        /// page size 8 and items 6 give page size 8 and index 1, so page 2 is requested and its
        /// first 2 rows are skipped.
        /// </summary>
        private async Task<IEnumerable<ICoreDataObject>> LoadPageAsync(FieldName[] fieldNames, int offset, int totalPageSize, int items, Query query, bool firstPart)
        {
            int smallestPageSize = GetSmallestPageSize(totalPageSize, items);
            int requestedPageIndex = offset / smallestPageSize;

            var massData = await _contextItem.LoadMassDataAsync(fieldNames, requestedPageIndex + 1, smallestPageSize, query);

            if (firstPart)
                return massData.Objects.Skip(smallestPageSize - items);
            else
                return massData.Objects.Take(items);
        }

        /// <summary>
        /// Halves the page size while it stays even and not below items, so the result always
        /// divides totalPageSize. Example: 8 with 2 items goes 8, 4, 2, then stops because 1 is
        /// below 2. An odd size is returned unchanged.
        /// </summary>
        private int GetSmallestPageSize(int totalPageSize, int items)
        {
            int pageSize = totalPageSize;
            while ((totalPageSize % 2) == 0)
            {
                totalPageSize /= 2;
                if (totalPageSize < items)
                    return pageSize;
                pageSize = totalPageSize;
            }

            return pageSize;
        }

        [WebAppInteropObjectMethod("count")]
        public async Task<object> CountAsync()
        {
            // Count passes no field, and the numeric field check is skipped for it.
            return await AggregateAsync(null, AggregationFunction.Count);
        }

        [WebAppInteropObjectMethod("min")]
        public async Task<object> MinAsync(FieldName fieldName)
        {
            return await AggregateAsync(fieldName, AggregationFunction.Min);
        }

        [WebAppInteropObjectMethod("max")]
        public async Task<object> MaxAsync(FieldName fieldName)
        {
            return await AggregateAsync(fieldName, AggregationFunction.Max);
        }

        [WebAppInteropObjectMethod("sum")]
        public async Task<object> SumAsync(FieldName fieldName)
        {
            return await AggregateAsync(fieldName, AggregationFunction.Sum);
        }

        [WebAppInteropObjectMethod("average")]
        public async Task<object> AverageAsync(FieldName fieldName)
        {
            return await AggregateAsync(fieldName, AggregationFunction.Average);
        }

        private async Task<object> AggregateAsync(FieldName fieldName, AggregationFunction aggregationFunction)
        {
            // The stateless-loading item is not required to support aggregation, so this is
            // checked at call time and throws if it is missing.
            if (!(_contextItem is IMassDataContextItemWithAggregation item))
                throw new Exception("Context item does not support aggregation.");

            if (aggregationFunction != AggregationFunction.Count && !IsSupportedAggregationField(fieldName))
                throw new Exception("Aggregation is only supported for numeric server-side fields.");

            ICoreUngroupedAggregation result = await item.LoadAggregationAsync(fieldName, aggregationFunction);
            if (result == null) throw new Exception("Aggregation returned invalid result.");

            // A null aggregate, for example over no rows, is returned as a JSON null. Other values
            // are serialized using the result's own field definition.
            var value = CoreObjectValueAccessors.GetAggregatedValue(result.Value, null);

            return value == null ? JValue.CreateNull() : WebAppField.SerializeFieldValue(value, result.ValueFieldDefinition);
        }

        /// <summary>
        /// Accepts only fields that are defined on the object type, are stored in the database and
        /// have one of the listed numeric types. A missing type definition or an unknown field also
        /// gives false.
        /// </summary>
        private bool IsSupportedAggregationField(FieldName fieldName)
        {
            if (!TryGetObjectTypeDefinition(out IObjectTypeDefinition type) ||
                !type.Fields.TryGetValue(fieldName, out FieldDefinition fieldDefinition))
            {
                return false;
            }

            if (!fieldDefinition.IsDatabaseField)
                return false;

            switch (fieldDefinition.FieldType)
            {
                case FieldType.Bytes:
                case FieldType.Int:
                case FieldType.Long:
                case FieldType.Decimal:
                case FieldType.Double:
                    return true;

                default:
                    return false;
            }
        }

        private bool TryGetObjectTypeDefinition(out IObjectTypeDefinition objectTypeDefinition)
        {
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(_contextItem.ObjectType, out objectTypeDefinition);
        }
    }
}

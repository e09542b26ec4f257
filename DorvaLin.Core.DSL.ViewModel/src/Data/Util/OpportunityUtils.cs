/*
 * Runs a product search against the backend and offers two checks on opportunity data objects. A
 * blank search term yields an empty list; otherwise the term is trimmed, and wildcard-only input
 * is reduced to "%". Only those configured search fields that the product type definition exposes
 * as readable database fields are kept, and the words of the term become an OR-of-ANDs LIKE filter
 * over them. Server feature flags decide whether the generic product list or the
 * available-products endpoint is called, and any exception from the call is logged and turned into
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class OpportunityUtils
    {
        private static readonly ILogger Logger = LogManager.Get(nameof(OpportunityUtils));

        /// <summary>
        /// Candidate fields for text search, filtered at search time by GetAvailableSearchFields
        /// against the product type definition.
        /// </summary>
        private static readonly FieldName[] SearchFields = new FieldName[]
        {
            FieldNames.Keyword,
            FieldNames.Product.Number, // hotfix for 045386 (include product number for search)
        };
        
        public static async Task<IDataObjectList> ExecuteProductSearchAsync(
            IBackend backend,
            IServerFeatureSet serverFeatureSet,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            string searchTerm,
            FieldName orderByFieldName = null,
            TeamFilter teamFilter = null,
            int page = 1, 
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                return new DataObjectList();
            }

            searchTerm = searchTerm.Trim();

            var query = new Query()
            {
                OrderBy = string.IsNullOrEmpty(orderByFieldName) ? null : new[] { new QueryOrdering { Field = orderByFieldName } },
                TeamFilter = teamFilter,
            };
            var searchFields = GetAvailableSearchFields(objectTypeDefinitionRepository).ToArray();

            // True when every character is whitespace, '%' or '*', for example " * % "; such a
            // term is then replaced by a single "%" and no field filter is built from it.
            var isWildCardOnlySearch = !searchTerm.Any(character => !(char.IsWhiteSpace(character) || character == '%' || character == '*'));

            if (isWildCardOnlySearch)
            {
                searchTerm = "%";
            }

            try
            {
                // Without the available-products endpoint, the generic product list is queried
                // with the field filter, or with no filter at all for a wildcard-only term or when
                // no search field is usable.
                if (!serverFeatureSet.AvailableProductsEndpoint.IsAvailable)
                {
                    query.Filter = isWildCardOnlySearch || !searchFields.Any() ? null : CreateProductSearchQueryFilter(searchTerm, searchFields);
                    return await backend.GetDataObjectList(ObjectTypeNames.Product, query, page: page, entriesPerPage: entriesPerPage, cancellationToken: cancellationToken);   
                }

                // If the endpoint cannot take a where filter, no field is usable, or the term is
                // wildcard-only, the raw term goes to the endpoint itself; otherwise the term is
                // expressed only as a filter and null is passed as the term.
                if (!serverFeatureSet.AvailableProductsEndpointSupportsWhereFilter.IsAvailable || !searchFields.Any() || isWildCardOnlySearch)
                {
                    return await backend.GetAvailableProducts(searchTerm, query: query, page: page, entriesPerPage: entriesPerPage, cancellationToken: cancellationToken);
                }
                else
                {
                    query.Filter = CreateProductSearchQueryFilter(searchTerm, searchFields);
                    return await backend.GetAvailableProducts(null, query: query, page: page, entriesPerPage: entriesPerPage, cancellationToken: cancellationToken);   
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to execute product search", e);
                return new DataObjectList();
            }
        }

        /// <summary>
        /// Lazily yields fields, so nothing is read from the repository until the caller
        /// enumerates; ToArray at the call site does this once.
        /// </summary>
        private static IEnumerable<FieldName> GetAvailableSearchFields(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            if (!objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Product, out var productTypeDefinition))
            {
                yield break;
            }
            
            foreach (var searchField in SearchFields)
            {
                // A field is skipped if the definition lacks it, grants no right above NoRight, or
                // does not mark it as a database field.
                if (!productTypeDefinition.Fields.TryGetValue(searchField, out var fieldDefinition) || fieldDefinition.Right <= FieldRight.NoRight || !fieldDefinition.IsDatabaseField)
                {
                    continue;
                }

                yield return searchField;
            }
        }

        private static IQueryFilter CreateProductSearchQueryFilter(string searchTerm, IReadOnlyList<FieldName> searchFields)
        {
            // Null separators split on whitespace. Example: "red  chair" with Keyword and Number
            // gives (Keyword LIKE %red% AND Keyword LIKE %chair%) OR (Number LIKE %red% AND Number
            // LIKE %chair%).
            var searchTerms = searchTerm.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);

            var filterItems = new List<IQueryFilter>();
            foreach (var fieldName in searchFields)
            {
                var comparisonFilters = searchTerms.Select(subSearchTerm => new StringComparisonFilter(fieldName, ComparisonOperator.Like, "%" + subSearchTerm + "%"));
                filterItems.Add(new LogicFilter(LogicFilterType.And, comparisonFilters));
            }

            return new LogicFilter(LogicFilterType.Or, filterItems);
        }

        public static bool IsCpqOpportunity(ICoreDataObject coreDataObject)
        {
            // The source field must equal "CPQ" exactly, with case-sensitive ordinal comparison,
            // and the object must be an opportunity.
            return coreDataObject.ObjectTypeName == ObjectTypeNames.Opportunity && "CPQ".Equals(coreDataObject[FieldNames.Opportunity.ZaldetorSource].GetValue<string>());
        }

        public static bool PositionDisplayLocked(ICoreDataObject coreDataObject)
        {
            // Reports whether the product positions display field is locked, and is false for any
            // object type other than opportunity.
            return coreDataObject.ObjectTypeName == ObjectTypeNames.Opportunity && coreDataObject[FieldNames.Opportunity.ProductPositionsDisplay].Locked;
        }
    }
}

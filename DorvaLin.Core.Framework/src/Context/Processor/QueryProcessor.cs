/*
 * Rewrites a query so that parts of its filter can be filled from data objects held elsewhere in
 * the context, and fills in a missing ordering and team filter. The constructor processes the
 * query at once. Comparison filters whose value is qualified with a foreign context item, and
 * OpenSQL comparisons between two table fields where the second belongs to a foreign item, become
 * foreign query elements in one shared list. The query is cloned only when something is
 * overridden. LoadAsync must follow construction to convert usernames in the team filter. Each
 * read of ProcessedQuery refreshes every element first, and a failure while processing or
 * refreshing yields a ContradictionFilter query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query.OpenSqlFilter;

namespace DorvaLin.Core.Framework.Context.Processor
{
    public class QueryProcessor : IQueryProcessor
    {
        protected static readonly ILogger Logger = LogManager.Get<QueryProcessor>();
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IQueryFilterFactory _queryFilterFactory;
        private readonly IContext _context;

        /// <summary>
        /// Type being queried; it supplies the default ordering, the type name for the team filter
        /// and the field definitions for the local side of each foreign reference.
        /// </summary>
        private readonly IObjectTypeDefinition _objectTypeDefinition;
        /// <summary>
        /// Either the caller's query object itself or this class's own clone; _queryCloned tells
        /// which.
        /// </summary>
        private Query _processedQuery;
        /// <summary>
        /// True only when _processedQuery is this class's clone, so it may be changed in place
        /// without touching the caller's query.
        /// </summary>
        private bool _queryCloned;

        /// <summary>
        /// Created lazily on the first foreign element, so null means nothing to update or unload.
        /// Elements are updated in the order they were collected.
        /// </summary>
        private List<IForeignQueryElement> _foreignQueryElements;
        /// <summary>
        /// Clone of the OpenSQL filter that every replacing element writes into; it is also the
        /// filter placed in the processed query.
        /// </summary>
        private OpenSqlNodeBase _placeholderRootNode;
        /// <summary>
        /// SQL text of the OpenSQL filter as first seen, restored onto the clone before each update
        /// round.
        /// </summary>
        private string _placeholderRootSql;

        /// <summary>
        /// The processed query, whose filter replaces placeholders with data gained from foreign data objects.
        /// </summary>
        public Query ProcessedQuery => UpdateAndReturnCurrentQuery();

        /// <summary>
        /// Occurs when the query changed.
        /// </summary>
        public event QueryChangedEventHandler QueryChanged;

        public QueryProcessor(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPermissionOwnerRepository permissionOwnerRepository, IQueryFilterFactory queryFilterFactory, IContext context, Query query, IObjectTypeDefinition objectTypeDefinition)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _permissionOwnerRepository = permissionOwnerRepository;
            _queryFilterFactory = queryFilterFactory;
            _context = context;
            _objectTypeDefinition = objectTypeDefinition;

            // Must run after all fields are set, because processing reads the object type
            // definition, the context and the repositories.
            ProcessAndSetQuery(query);
        }

        private void ProcessAndSetQuery(Query query)
        {
            try
            {
                _processedQuery = ProcessQuery(query);
            }
            catch (Exception e)
            {
                // Processing is not retried; the fallback query below stays in place until
                // ReplaceQuery is called.
                Logger.Error("Failed to process query.", e);
                _processedQuery = new Query
                {
                    // When something is wrong with the query, just do not return anything
                    Filter = new ContradictionFilter()
                };
            }
        }

        private Query ProcessQuery(Query query)
        {
            // Each Create method returns null when its part needs no change. A null query still
            // gets a default ordering and an all-accessible team filter, so it always ends up
            // cloned.
            IQueryFilter queryFilterOverride = CreateFilterOverride(query?.Filter);
            IEnumerable<IQueryOrdering> queryOrderingOverride = CreateOrderingOverride(query?.OrderBy);
            TeamFilter teamFilterOverride = CreateTeamFilterOverride(query?.Filter, query?.TeamFilter);

            if (queryFilterOverride != null || queryOrderingOverride != null || teamFilterOverride != null)
            {
                // Overridden parts replace the originals and the rest is copied over from the
                // source query.
                Query processedQuery = CloneQuery(query, filterOverride: queryFilterOverride, orderingOverride: queryOrderingOverride, teamFilterOverride: teamFilterOverride);

                _queryCloned = true;

                return processedQuery;
            }

            // Nothing to change, so the caller's own object is used and _queryCloned stays false.
            return query;
        }

        private Query CloneQuery(Query query, IQueryFilter filterOverride = null, IEnumerable<IQueryOrdering> orderingOverride = null, TeamFilter teamFilterOverride = null)
        {
            // Parts that are not overridden are the same references as in the source. ToArray
            // materialises the lazy ordering sequence once.
            return new Query
            {
                Filter = filterOverride ?? query?.Filter,
                OrderBy = orderingOverride?.ToArray() ?? query?.OrderBy,
                TeamFilter = teamFilterOverride ?? query?.TeamFilter
            };
        }

        /// <summary>
        /// Old elements are unloaded and dropped before the new query registers its own. Username
        /// entries in the new team filter are converted only if LoadAsync is called again.
        /// </summary>
        public void ReplaceQuery(Query query)
        {
            ClearForeignQueryElements();

            _placeholderRootNode = null;
            _queryCloned = false;

            ProcessAndSetQuery(query);
        }

        private Query UpdateAndReturnCurrentQuery()
        {
            try
            {
                // Elements write the current foreign values into their filters before the query is
                // handed out, so every read reflects the latest foreign data.
                UpdateForeignQueryFilterElements();

                return _processedQuery;
            }
            catch (Exception e)
            {
                Logger.Error("Failed to update foreign query filter elements.", e);

                // A fresh fallback is returned and _processedQuery is left as it was, so a later
                // read can succeed once the foreign data is valid again.
                return new Query
                {
                    // When something is wrong with the query, just do not return anything
                    Filter = new ContradictionFilter()
                };
            }
        }

        /// <summary>
        /// Passed as the callback to every foreign element, so any of them can signal that the
        /// query result has changed.
        /// </summary>
        private void NotifyQueryChanged()
        {
            QueryChanged?.Invoke(this);
        }

        /// <summary>
        /// First asynchronous part of two phases async initialization.
        /// Use LoadAsync in your overrides to perform all async initialization that can be done after constructing the Context Processor.
        /// </summary>
        public async Task LoadAsync()
        {
            // Reads _processedQuery, so it depends on the constructor or ReplaceQuery having run
            // first.
            await ProcessUsernameTeamFilterEntries();
        }

        /// <summary>
        /// Example: OrderBy is null and the type has default columns [Name ascending]. The result
        /// is one QueryOrdering with Field Name and Direction ascending.
        /// </summary>
        private IEnumerable<IQueryOrdering> CreateOrderingOverride(IEnumerable<IQueryOrdering> queryOrderings)
        {
            // An existing ordering is kept, only a missing one is replaced by the default view ordering
            if (queryOrderings != null)
            {
                return null;
            }

            IReadOnlyList<SortOrderColumn> defaultViewOrderColumns = _objectTypeDefinition?.DefaultViewOrderColumns;
            // An empty default list returns null, so the ordering alone never causes a clone.
            if (defaultViewOrderColumns == null || !defaultViewOrderColumns.Any())
            {
                return null;
            }

            // Returned lazily; CloneQuery turns it into an array.
            return defaultViewOrderColumns.Select(viewOrderColumn => new QueryOrdering
            {
                Field = viewOrderColumn.Field,
                Direction = viewOrderColumn.Direction
            });
        }

        /// <summary>
        /// Example: a query with no team filter and a plain comparison filter gets
        /// TeamFilter.CreateAllAccessible for the queried type. A query whose OpenSQL filter
        /// contains a team filter node gets nothing added.
        /// </summary>
        private TeamFilter CreateTeamFilterOverride(IQueryFilter queryFilter, TeamFilter teamFilter)
        {
            // Only try override when there is no TeamFilterNode in the query filter and the query does not already have a team filter
            bool overrideTeamFilter = teamFilter == null && !ContainsTeamFilterNode(queryFilter);

            // Needs _objectTypeDefinition; if it is null the resulting exception is caught in
            // ProcessAndSetQuery.
            return overrideTeamFilter ? TeamFilter.CreateAllAccessible(_objectTypeDefinition.ObjectType.Name) : null;
        }

        private bool ContainsTeamFilterNode(IQueryFilter queryFilter)
        {
            // There is not just one TeamFilterNode used in the queryFilter, check all occurrences
            // Works on all supported (openSQL) queryFilter types
            if (queryFilter is OpenSqlTeamFilterNode)
            {
                return true;
            }

            var queryFilterNode = queryFilter as IOpenSqlNode;
            // Depth-first search over the OpenSQL tree. Any stops at the first team filter node
            // found, and non-OpenSQL filters give false.
            return queryFilterNode?.Children != null && queryFilterNode.Children.Any(ContainsTeamFilterNode);
        }

        private async Task ProcessUsernameTeamFilterEntries()
        {
            // Only team filters with named permission owners need the user list, so other queries
            // skip the repository call.
            if (_processedQuery.TeamFilter != null && _processedQuery.TeamFilter.ContainsNamedPermissionOwners())
            {
                IEnumerable<UserObject> allUsers = await _permissionOwnerRepository.GetAllUsers();
                TeamFilter correctedTeamFilter = _processedQuery.TeamFilter.CloneAndConvertUsernameEntries(allUsers);

                // The clone is ours, so its team filter can be set directly.
                if (_queryCloned)
                {
                    _processedQuery.TeamFilter = correctedTeamFilter;
                }
                else
                {
                    // The caller's query must not be changed, so a clone with the corrected team
                    // filter is made instead.
                    _processedQuery = CloneQuery(_processedQuery, teamFilterOverride: correctedTeamFilter);
                }
            }
        }

        private IQueryFilter CreateFilterOverride(IQueryFilter queryFilter)
        {
            // Only try override when there is a filter defined
            if (queryFilter == null)
            {
                return null;
            }

            // A false result means no foreign reference was found, so the original filter is kept.
            if (!ProcessQueryFilterForFieldReferences(queryFilter, out IQueryFilter filterOverride))
            {
                return null;
            }

            return filterOverride;
        }


        /// <summary>
        /// Determines whether the expression described by queryFilter references other data objects.
        /// </summary>
        /// <param name="queryFilter">The query filter.</param>
        /// <param name="processedQueryFilter">The processed query filter.</param>
        /// <returns><c>true</c> if queryFilter references other data objects; otherwise, <c>false</c>.</returns>
        private bool ProcessQueryFilterForFieldReferences(IQueryFilter queryFilter, out IQueryFilter processedQueryFilter)
        {
            // Dispatches on the runtime filter type. Unsupported types pass through unchanged and
            // count as having no foreign reference.
            switch (queryFilter)
            {
                case FieldComparisonFilter fieldComparisonFilter:
                    return ProcessComparisonQueryFilterForFieldReferences(fieldComparisonFilter, out processedQueryFilter);
                case LogicFilter logicFilter:
                    return ProcessLogicQueryFilterForFieldReferences(logicFilter, out processedQueryFilter);
                case OpenSqlNodeBase openSqlNode:
                    return ProcessOpenSqlFilter(openSqlNode, out processedQueryFilter);
                default:
                    processedQueryFilter = queryFilter;

                    return false;
            }
        }

        private bool ProcessLogicQueryFilterForFieldReferences(LogicFilter logicFilter, out IQueryFilter processedQueryFilter)
        {
            // Stays the original logic filter unless a sub-filter is replaced.
            processedQueryFilter = logicFilter;

            var processedSubFilters = new List<IQueryFilter>();
            var containsForeignReference = false;
            foreach (IQueryFilter queryFilterElement in logicFilter.SubFilters)
            {
                // |= rather than || keeps processing every sub-filter after a match, so all
                // foreign references are registered.
                containsForeignReference |= ProcessQueryFilterForFieldReferences(queryFilterElement, out IQueryFilter processedSubFilter);

                // Unreplaced sub-filters are added as their original objects, keeping their
                // positions.
                processedSubFilters.Add(processedSubFilter);
            }

            // Only return logic filter when it contains a foreign reference
            if (containsForeignReference)
            {
                // A new LogicFilter with the same logic type is built so the caller's filter is
                // left untouched.
                processedQueryFilter = new LogicFilter(logicFilter.LogicType, processedSubFilters);

                return true;
            }

            return false;
        }

        private bool ProcessComparisonQueryFilterForFieldReferences(FieldComparisonFilter fieldComparisonFilter, out IQueryFilter processedQueryFilter)
        {
            processedQueryFilter = fieldComparisonFilter;

            string filterValue = fieldComparisonFilter.Value;
            // Empty or null values cannot name a foreign field.
            if (string.IsNullOrEmpty(filterValue))
            {
                return false;
            }

            // We are only interested in foreign object data field reference
            IContextItemWithDataObject referencedContextItem;
            FieldName dataObjectFieldName;
            // The value is split into a qualification and a field name. Only a qualification that
            // resolves to a foreign context item counts.
            if (!TryExtractForeignFieldReference(filterValue, out referencedContextItem, out dataObjectFieldName))
            {
                return false;
            }

            // Example: filter Owner with value qualified by context item X, field Id. The result
            // is a wrapper that an element fills with X's Id value on each update.
            IQueryFilter queryFilterElement = CreateForeignQueryComparisonFilterElement(fieldComparisonFilter.FieldName, fieldComparisonFilter.Operator, referencedContextItem, dataObjectFieldName);
            if (queryFilterElement != null)
            {
                processedQueryFilter = queryFilterElement;
            }

            // False when the local field Owner has no definition on the queried type; the
            // comparison is then kept as it was.
            return queryFilterElement != null;
        }

        private bool TryExtractForeignFieldReference(string targetFieldReference, out IContextItemWithDataObject contextItem, out FieldName fieldName)
        {
            string dataObjectQualification;
            FieldNameExtensions.ExtractQualificationAndFieldName(targetFieldReference, out dataObjectQualification, out fieldName);

            return TryExtractForeignFieldReference(dataObjectQualification, out contextItem);
        }

        private bool TryExtractForeignFieldReference(string dataObjectQualification, out IContextItemWithDataObject contextItem)
        {
            contextItem = null;

            // Source and Target type are no foreign references
            if (string.IsNullOrEmpty(dataObjectQualification) || ((ObjectTypeName) dataObjectQualification == ObjectTypeName.SourceTypeName) || ((ObjectTypeName) dataObjectQualification == ObjectTypeName.TargetTypeName))
            {
                return false;
            }

            // The context decides; false leaves contextItem null and the reference is treated as
            // local.
            return _context.TryGetItemOrPrimary(dataObjectQualification, out contextItem);
        }

        private bool ProcessOpenSqlFilter(OpenSqlNodeBase openSqlNode, out IQueryFilter processedQueryFilter)
        {
            processedQueryFilter = openSqlNode;
            var foreignQueryTableFieldElements = new List<ForeignQueryOpenSqlReplacingElement>();
            // Walks the whole tree before anything is cloned, so a filter with no foreign
            // comparison is returned unchanged.
            CollectForeignTableFieldNodes(openSqlNode, foreignQueryTableFieldElements);

            if (foreignQueryTableFieldElements.Any())
            {
                _placeholderRootSql = openSqlNode.Sql;
                // The clone, not the caller's node, becomes both the processed filter and the node
                // the elements write into.
                _placeholderRootNode = (OpenSqlNodeBase) openSqlNode.Clone();

                foreach (ForeignQueryOpenSqlReplacingElement element in foreignQueryTableFieldElements)
                {
                    // All elements share this one root, so one reset before an update round
                    // restores the SQL for all of them.
                    element.RootNode = _placeholderRootNode;
                    AddForeignQueryElement(element);
                }

                processedQueryFilter = _placeholderRootNode;

                return true;
            }

            return false;
        }

        private void CollectForeignTableFieldNodes(IOpenSqlNode openSqlNode, List<ForeignQueryOpenSqlReplacingElement> foreignQueryTableFieldElements)
        {
            // Alias-Table mappings are used to correctly resolve field names to data objects
            // So we need to track and keep table aliases
            CollectForeignTableFieldNodes(openSqlNode, foreignQueryTableFieldElements, new Dictionary<string, string>());
        }

        private void CollectForeignTableFieldNodes(IOpenSqlNode openSqlNode, List<ForeignQueryOpenSqlReplacingElement> foreignQueryTableFieldElements, Dictionary<string, string> tableAliases)
        {
            // Only comparison nodes are interesting in a foreign field reference context.
            // For now, surely no support for any other data object field reference content.
            if (openSqlNode.NodeType == OpenSqlNodeType.BinaryComparison)
            {
                var comparisonNode = (OpenSqlBinaryComparisonNode) openSqlNode;

                // Only exact comparison between two fields are relevant
                if (comparisonNode.Children.Count == 2 && comparisonNode.Children[0].NodeType == OpenSqlNodeType.TableField && comparisonNode.Children[1].NodeType == OpenSqlNodeType.TableField)
                {
                    var sourceTableFieldNode = (OpenSqlTableFieldNode) comparisonNode.Children[0];
                    var targetTableFieldNode = (OpenSqlTableFieldNode) comparisonNode.Children[1];

                    CheckAndAddForeignFieldNode(sourceTableFieldNode, targetTableFieldNode, foreignQueryTableFieldElements, tableAliases);
                }
            }
            else if (openSqlNode.NodeType == OpenSqlNodeType.Table)
            {
                var tableNode = (OpenSqlTableNode) openSqlNode;

                if (!string.IsNullOrEmpty(tableNode.Alias))
                {
                    // Aliases are recorded as table nodes are visited in depth-first child order.
                    // A comparison is resolved only against aliases recorded before it is reached.
                    tableAliases[tableNode.Alias] = tableNode.Value;
                }
            }

            // Simply traverse AST recursively
            foreach (IOpenSqlNode childNode in openSqlNode.Children)
            {
                CollectForeignTableFieldNodes(childNode, foreignQueryTableFieldElements, tableAliases);
            }
        }

        private void CheckAndAddForeignFieldNode(OpenSqlTableFieldNode sourceTableFieldNode, OpenSqlTableFieldNode targetTableFieldNode, List<ForeignQueryOpenSqlReplacingElement> foreignQueryTableFieldElements, Dictionary<string, string> tableAliases)
        {
            // Try to get referenced data object from context but only if it is NOT already a local data object
            IContextItemWithDataObject foreignDataObjectContextItem;
            // The foreign side is identified by its table name, which must resolve to a non-local
            // context item.
            if (!TryExtractForeignFieldReference(targetTableFieldNode.TableName, out foreignDataObjectContextItem))
            {
                return;
            }

            string sourceFieldTableName = sourceTableFieldNode.TableName;
            string sourceFieldName = sourceTableFieldNode.FieldName;

            // Convert possible Alias to real table name
            string sourceFieldTableNameAlias;
            // A name found in the alias map is replaced by its table; an unknown name is kept as
            // it stands.
            if (sourceFieldTableName != null && tableAliases.TryGetValue(sourceFieldTableName, out sourceFieldTableNameAlias))
            {
                sourceFieldTableName = sourceFieldTableNameAlias;
            }

            // Requested field definition must exist
            IFieldDefinition sourceFieldDefinition;
            // References to undefined fields are skipped silently instead of failing the query.
            if (!TryGetFieldDefinitionForSourceFieldOfForeignFieldNode(sourceFieldTableName, sourceFieldName, out sourceFieldDefinition))
            {
                return;
            }

            // Everything is ok, we found a foreign data object column reference :)
            var foreignQueryTableFieldElement = new ForeignQueryOpenSqlReplacingElement(targetTableFieldNode, sourceFieldDefinition, foreignDataObjectContextItem, NotifyQueryChanged);
            foreignQueryTableFieldElements.Add(foreignQueryTableFieldElement);
        }

        private bool TryGetFieldDefinitionForSourceFieldOfForeignFieldNode(string sourceTableName, string sourceFieldName, out IFieldDefinition sourceFieldDefinition)
        {
            sourceFieldDefinition = null;

            // Only accept real data object field references, no virtual/undefined columns
            IObjectTypeDefinition sourceFieldObjectTypeDefinition;
            // No table name, or the queried type's own name, means the queried type. Other names
            // are resolved through the repository.
            if (string.IsNullOrEmpty(sourceTableName) || ((ObjectTypeName) sourceTableName == _objectTypeDefinition.ObjectType.Name))
            {
                sourceFieldObjectTypeDefinition = _objectTypeDefinition;
            }
            else if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition((ObjectTypeName) sourceTableName, out sourceFieldObjectTypeDefinition))
            {
                return false;
            }

            FieldDefinition fieldDefinition;
            // Field names are matched only against the resolved type's defined fields.
            if (sourceFieldObjectTypeDefinition.Fields.TryGetValue((FieldName) sourceFieldName, out fieldDefinition))
            {
                sourceFieldDefinition = fieldDefinition;

                return true;
            }

            return false;
        }

        private void ResetPlaceholderRootOpenSqlNode()
        {
            // Nothing to restore when no OpenSQL placeholder was collected.
            if (_placeholderRootNode != null && !string.IsNullOrEmpty(_placeholderRootSql))
            {
                // NOTE: root Sql must been changed to the original root Sql code
                //       because missing field values will be omitted when building up Sql code for opensql filters
                _placeholderRootNode.Sql = _placeholderRootSql;
            }
        }

        private IQueryFilter CreateForeignQueryComparisonFilterElement(FieldName sourceFieldName, ComparisonOperator comparisonOperator, IContextItemWithDataObject foreignDataObjectContextItem, FieldName foreignDataObjectFieldName)
        {
            IFieldDefinition sourceFieldDefinition;
            // The local field must exist on the queried type, or the comparison is left unchanged.
            if (!TryGetFieldDefinitionForSourceFieldOfForeignFilterElement(sourceFieldName, out sourceFieldDefinition))
            {
                return null;
            }

            // Return a wrapping filter to mark it as not defined
            var wrappingFilter = new WrappingComparisonFilter();
            var foreignQueryFilterElement = new ForeignQueryFilterElement(_queryFilterFactory, wrappingFilter, _objectTypeDefinition.ObjectType, sourceFieldName, sourceFieldDefinition, comparisonOperator, foreignDataObjectContextItem, foreignDataObjectFieldName, NotifyQueryChanged);

            AddForeignQueryElement(foreignQueryFilterElement);

            return wrappingFilter;
        }
        
        private bool TryGetFieldDefinitionForSourceFieldOfForeignFilterElement(FieldName sourceFieldName, out IFieldDefinition sourceFieldDefinition)
        {
            // First, check if source fieldName contains a qualification (we need to extract it)
            ObjectTypeName objectTypeName;
            FieldName fieldName;
            // Any qualification on the local field is extracted but not used; the field is always
            // looked up on the queried type.
            sourceFieldName.ExtractObjectTypeNameAndFieldName(out objectTypeName, out fieldName);

            FieldDefinition sourceFieldDefinitionTmp;
            if (fieldName != null && _objectTypeDefinition.Fields.TryGetValue(fieldName, out sourceFieldDefinitionTmp))
            {
                sourceFieldDefinition = sourceFieldDefinitionTmp;

                return true;
            }

            sourceFieldDefinition = null;

            return false;
        }

        private void AddForeignQueryElement(IForeignQueryElement foreignQueryElement)
        {
            if (_foreignQueryElements == null)
            {
                _foreignQueryElements = new List<IForeignQueryElement>();
            }

            _foreignQueryElements.Add(foreignQueryElement);
        }

        private void UpdateForeignQueryFilterElements()
        {
            if (_foreignQueryElements == null)
            {
                return;
            }

            // Must run before the updates so each element starts from the original SQL and not
            // from the previous round's values.
            ResetPlaceholderRootOpenSqlNode();

            foreach (IForeignQueryElement foreignQueryFilterElement in _foreignQueryElements)
            {
                // An exception from any element stops the loop and is caught in
                // UpdateAndReturnCurrentQuery.
                foreignQueryFilterElement.Update();
            }
        }

        private void ClearForeignQueryElements()
        {
            // Elements are unloaded before they are dropped from the list.
            UnloadForeignQueryElements();

            _foreignQueryElements?.Clear();
        }

        private void UnloadForeignQueryElements()
        {
            if (_foreignQueryElements == null)
            {
                return;
            }

            foreach (IForeignQueryElement foreignQueryFilterElement in _foreignQueryElements)
            {
                foreignQueryFilterElement.OnUnload();
            }
        }
        
        public void OnUnload()
        {
            // The list is kept, so a later read of ProcessedQuery still calls Update on the
            // unloaded elements.
            UnloadForeignQueryElements();
        }
    }
}

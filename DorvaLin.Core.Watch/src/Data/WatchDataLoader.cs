/*
 * Loads lists of data objects from the backend for watch context items and wraps them as core mass
 * data. LoadMassDataAsync picks one of three loaders by the definition's runtime type, and
 * LoadMassDataIntervalAsync queries a time range. Every backend request carries a field list from
 * GetRequiredFields, which merges a lazily built per-type field map with summary or caller fields
 * before the field resolver produces the final list. Cancellations and backend exceptions are
 * logged and turned into an empty result, except a NoConnectionException, which is rethrown.
 * Suggested records are fetched once, re-queried per object type by GUID, then put back into
 * suggestion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Watch.Data
{
    public class WatchDataLoader : IWatchDataLoader
    {
        private static readonly ILogger Logger = LogManager.Get<WatchDataLoader>();
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IWatchFieldResolver _fieldResolver;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Map from object type to the fields it must always load, built by
        /// ResolveAllFieldReferences only when Value is first read, using the cache manager given
        /// to the constructor.
        /// </summary>
        private readonly SessionAwareLazy<IDictionary<ObjectType, FieldName[]>> _requiredFields;

        public WatchDataLoader([NotNull] IBackend backend, [NotNull] ICoreDataObjectFactory coreDataObjectFactory,
            [NotNull] IWatchFieldResolver fieldResolver,
            [NotNull] ISessionAwareCacheManager cacheManager,
            [NotNull] IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _fieldResolver = fieldResolver;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            // The lambda captures the constructor parameter, which is the same resolver stored in
            // _fieldResolver.
            _requiredFields = new SessionAwareLazy<IDictionary<ObjectType, FieldName[]>>(cacheManager,
                () => fieldResolver.ResolveAllFieldReferences());
        }

        public async Task<ICoreMassData> LoadMassDataAsync(
            MassDataContextItemDefinition definition,
            int count = 10,
            CancellationToken? cancellationToken = null)
        {
            try
            {
                // Type patterns never match null, so a null definition or any other definition
                // type reaches the default branch and ends in the empty result below.
                switch (definition)
                {
                    case DataObjectMassDataContextItemDefinition dataObjects:
                        return await LoadDataObjectMassDataAsync(dataObjects, count, cancellationToken);
                    case LastUsedMassDataContextItemDefinition lastUsed:
                        return await LoadLastUsedMassDataAsync(lastUsed, count, cancellationToken);
                    case SuggestedRecordsMassDataContextItemDefinition suggested:
                        return await LoadSuggestedRecordsMassDataAsync(suggested, count, cancellationToken);
                    default:
                        break;
                }
            }
            catch (Exception exception) when (exception is TaskCanceledException || exception is BackendException)
            {
                // Only TaskCanceledException and BackendException get here; any other exception
                // type passes through the filter and propagates unchanged.
                Logger.Warn("Failed to load watch mass data", exception);
                // A NoConnectionException is rethrown with its original stack, so callers can tell
                // a lost connection from an empty result; every other caught exception falls
                // through to the empty result.
                if (exception is NoConnectionException)
                {
                    throw;
                }
            }

            return new CoreMassData(Enumerable.Empty<ICoreDataObject>());
        }

        public async Task<ICoreMassData> LoadMassDataIntervalAsync(
            ObjectType objectType,
            DateTime start,
            DateTime end,
            string orderBy,
            IReadOnlyCollection<FieldName> additionalFields,
            int count = 10,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null)
        {
            try
            {
                // The caller's additionalFields are merged with the type's mapped fields, so
                // callers need only name fields beyond those.
                DataObjectList result = await _backend.GetDataObjectsByInterval(
                    objectType.Name,
                    start,
                    end,
                    orderBy,
                    count,
                    GetRequiredFields(objectType, additionalFields),
                    teamFilter,
                    cancellationToken);

                return _coreDataObjectFactory.CreateCoreMassData(result);
            }
            catch (Exception exception) when (exception is TaskCanceledException || exception is BackendException)
            {
                Logger.Warn("Failed to load watch mass data", exception);
                if (exception is NoConnectionException)
                {
                    throw;
                }
            }

            return new CoreMassData(Enumerable.Empty<ICoreDataObject>());
        }

        #region load

        private async Task<ICoreMassData> LoadDataObjectMassDataAsync(
            DataObjectMassDataContextItemDefinition definition, int count, CancellationToken? cancellationToken)
        {
            // The definition itself is passed so that a summary on it adds its referenced fields
            // to the request.
            var requiredFields = GetRequiredFields(definition.ObjectType, definition);
            Query query = definition.Query?.ToBackendQuery();

            // Uses the same argument pattern as LoadDataObjectsAsync, differing only in the query
            // and the field list.
            DataObjectList dataObjectList = await _backend.GetDataObjectList(
                definition.ObjectType.Name,
                                                                             query,
                                                                             "",
                                                                             null,
                                                                             1,
                                                                             count,
                requiredFields, true, false, cancellationToken);
            return _coreDataObjectFactory.CreateCoreMassData(dataObjectList);
        }

        private async Task<IEnumerable<IDataObject>> LoadDataObjectsAsync(
            [NotNull] ObjectType type,
            [NotNull] IEnumerable<GUID> guids,
            int count,
            CancellationToken? cancellationToken)
        {
            // Builds one Gguid In filter, so a whole group of GUIDs is fetched in a single
            // request.
            var query = CreateGuidsInQuery(guids);
            var requiredFields = GetRequiredFields(type, Enumerable.Empty<FieldName>());
            var result = await _backend.GetDataObjectList(type.Name, query, "", null, 1, count, requiredFields, true,
                false, cancellationToken);
            // A null list from the backend becomes an empty sequence, so the caller can always
            // call AddRange.
            return result?.Objects ?? Enumerable.Empty<IDataObject>();
        }

        private Query CreateGuidsInQuery(IEnumerable<GUID> guids) => new Query
        {
            Filter = new LorleRix.DomainEntity.Query.ComparisonFilter.GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, guids)
        };

        private async Task<ICoreMassData> LoadLastUsedMassDataAsync(
            LastUsedMassDataContextItemDefinition definition, int count, CancellationToken? cancellationToken)
        {
            // As with the plain data object loader, a summary on the definition widens the field
            // list.
            var requiredFields = GetRequiredFields(definition.ObjectType, definition);
            Query query = definition.Query?.ToBackendQuery();

            IDataObjectList dataObjects =
                await _backend.GetRecentlyUsedDataObjectList(definition.ObjectType.Name, requiredFields, query, count,
                    cancellationToken);
            return _coreDataObjectFactory.CreateCoreMassData(dataObjects);
        }

        private async Task<ICoreMassData> LoadSuggestedRecordsMassDataAsync(
            SuggestedRecordsMassDataContextItemDefinition definition, int count, CancellationToken? cancellationToken)
        {
            // Suggestions can mix object types, so they are grouped by type name and each group is
            // loaded again with that type's full field list.
            var records = await LoadSuggestedRecordsByModuleAsync(definition.Module, cancellationToken);
            var grouped = records.GroupBy(dataObject => dataObject.ObjectTypeName);
            var dataObjects = new List<IDataObject>();
            foreach (var group in grouped)
            {
                // Groups whose type name the repository does not know are skipped, so their
                // records are missing from the result.
                if (!_objectTypeDefinitionRepository.TryGetObjectType(group.Key, out var type))
                {
                    continue;
                }

                // The count limit applies to each group, so with three types and count 10 up to 30
                // objects can come back.
                var result = await LoadDataObjectsAsync(
                    type,
                    group.Select(dataObject => (GUID)dataObject.GGUID),
                    count,
                    cancellationToken);
                dataObjects.AddRange(result);
            }

            // The per-type loads return objects grouped by type. For suggestions A(Person),
            // B(Company), C(Person), dataObjects holds A, C, B, and the join restores A, B, C.
            var orderedObjects = OrderByGuids(dataObjects, records.Select(item => item.GGUID));
            return CreateCoreMassData(orderedObjects);
        }

        /// <summary>
        /// Join keeps the order of the outer GUID sequence and compares case-insensitively;
        /// suggested GUIDs with no loaded object are dropped, and a GUID listed twice yields its
        /// object twice.
        /// </summary>
        private IEnumerable<IDataObject> OrderByGuids(List<IDataObject> dataObjects, IEnumerable<string> guids) =>
            guids.Join(
                dataObjects,
                guid => guid,
                dataObject => dataObject.GGUID,
                (guid, dataObject) => dataObject,
                StringComparer.OrdinalIgnoreCase);

        private async Task<IDataObject[]> LoadSuggestedRecordsByModuleAsync(string module,
            CancellationToken? cancellationToken)
        {
            var records = await _backend.GetSuggestionRecords(module, cancellationToken);
            // Materialised as an array because the caller enumerates it twice, once to group and
            // once to order; a null result yields an empty array.
            return records?.Objects.ToArray() ?? new IDataObject[] {};
        }

        #endregion

        #region helpers

        /// <summary>
        /// The factory takes a DataObjectList, so the reordered sequence is copied into a new list
        /// first.
        /// </summary>
        private ICoreMassData CreateCoreMassData(IEnumerable<IDataObject> dataObjects)
        {
            var dataObjectList = new DataObjectList();
            dataObjectList.AddRange(dataObjects);
            return _coreDataObjectFactory.CreateCoreMassData(dataObjectList);
        }

        /// <summary>
        /// With a summary, the type's own definition is used as the base when the repository has
        /// one, with the summary as an override; otherwise a hardcoded configuration is built from
        /// the summary alone. Either way, its referenced fields become the additional fields.
        /// </summary>
        private IReadOnlyCollection<FieldName> GetRequiredFields(ObjectType objectType, MassDataContextItemDefinition definition)
        {
            if (definition.Summary != null)
            {
                var summary = _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var typeDefinition)
                    ? SummaryConfiguration.CreateWithOverride(typeDefinition, definition.Summary)
                    : SummaryConfiguration.CreateHardcoded(definition.Summary);
                return GetRequiredFields(objectType, summary.ReferencedFields);
            }

            return GetRequiredFields(objectType, Enumerable.Empty<FieldName>());
        }

        private IReadOnlyCollection<FieldName> GetRequiredFields(
            [NotNull] ObjectType objectType,
            [NotNull, ItemNotNull] IEnumerable<FieldName> additionalFields)
        {
            // Types missing from the map keep only the additional fields. Union also removes
            // duplicates, keeping the additional fields first.
            if (_requiredFields.Value.TryGetValue(objectType, out var fields))
            {
                additionalFields = additionalFields.Union(fields);
            }

            // The resolver turns the merged names into the collection sent to the backend.
            return _fieldResolver.ResolveFields(objectType, additionalFields);
        }

        #endregion
    }
}

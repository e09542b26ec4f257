/*
 * Works out which field names to request for an object type, either from a caller's list or for
 * list and table views. View requests gather several sources: the summary configuration's
 * referenced fields, any table columns, and fixed extra fields. They also gather fields referenced
 * by constraints of in-app forms whose primary data-object item has this type. Every request
 * passes through ResolveFields, which removes duplicates, expands names through the virtual field
 * handlers, and keeps only fields the type definition marks as database fields. Constraint fields
 * are gathered once per object type name and then served from a session-aware cache.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    ///     Determines which fields should be requested in order for COBS to use the data object.
    /// </summary>
    public class FieldResolverService : IFieldResolverService
    {
        private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Maps each object type name to the distinct fields its constraints reference; an entry is
        /// filled on the first request for that type.
        /// </summary>
        private readonly SessionAwareKeyValueCache<ObjectTypeName, IList<FieldName>> _constraintFieldsCache;

        public FieldResolverService(
            IVirtualFieldHandlerRepository virtualFieldHandlerRepository,
            IInAppDefinitionRepository inAppDefinitionRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            SessionAwareKeyValueCache<ObjectTypeName, IList<FieldName>> constraintFieldsCache)
        {
            _virtualFieldHandlerRepository = virtualFieldHandlerRepository;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _constraintFieldsCache = constraintFieldsCache;
        }

        public IReadOnlyCollection<FieldName> ResolveDatabaseFields(ObjectType objectType, IEnumerable<FieldName> fieldNames)
        {
            // Caller-given names skip the summary, constraint and extra fields and are only
            // deduplicated, expanded and filtered.
            return ResolveFields(objectType, fieldNames);
        }

        public IReadOnlyCollection<FieldName> ResolveFieldsForList(ObjectType objectType)
        {
            // A null configuration makes GetEffectiveSummaryConfiguration derive one from the type
            // definition.
            return ResolveFieldsForList(objectType, null);
        }

        public IReadOnlyCollection<FieldName> ResolveFieldsForList(ObjectType objectType, SummaryConfiguration summaryConfiguration)
        {
            var requestedFields = GetEffectiveSummaryConfiguration(objectType, summaryConfiguration).ReferencedFields
                .Concat(GetFieldsFromConstraints(objectType))
                .Concat(GetExtraFields(objectType));
            return ResolveFields(objectType, requestedFields);
        }

        public IReadOnlyCollection<FieldName> ResolveFieldsForTable(ObjectType objectType, SummaryConfiguration summaryConfiguration, IEnumerable<FieldName> columns)
        {
            // Union removes duplicates between summary fields and columns, and a null column list
            // counts as empty. Any duplicates added by the later Concat calls are removed in
            // ResolveFields.
            var requestedFields = GetEffectiveSummaryConfiguration(objectType, summaryConfiguration).ReferencedFields
                .Union(columns ?? Enumerable.Empty<FieldName>())
                .Concat(GetFieldsFromConstraints(objectType))
                .Concat(GetExtraFields(objectType));
            return ResolveFields(objectType, requestedFields);
        }

        private SummaryConfiguration GetEffectiveSummaryConfiguration(ObjectType objectType, SummaryConfiguration summaryConfiguration)
        {
            if (summaryConfiguration != null)
            {
                return summaryConfiguration;
            }

            // Order of precedence: the caller's configuration first, then one built from the type
            // definition, then the fallback when the type is unknown.
            if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition))
            {
                return SummaryConfiguration.Create(objectTypeDefinition);
            }

            return SummaryConfiguration.Fallback;
        }

        private IReadOnlyCollection<FieldName> ResolveFields(ObjectType objectType, IEnumerable<FieldName> fieldNames)
        {
            // Duplicates are removed before the virtual field handlers resolve dependent fields.
            var resolvedFieldNames = _virtualFieldHandlerRepository.ResolveDependentFields(objectType.Name, fieldNames.Distinct());

            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition))
            {
                // Without a type definition nothing can be checked, so every resolved name is
                // returned unfiltered.
                return resolvedFieldNames.ToArray();
            }

            // Filter loose virtual fields. We can never resolve these on the backend.
            return resolvedFieldNames.Where(
                    fieldName => IsDatabaseField(fieldName, objectTypeDefinition))
                .ToArray();
        }

        private IEnumerable<FieldName> GetFieldsFromConstraints(ObjectType objectType)
        {
            // On a cache miss the fields are gathered and deduplicated once, then stored so that
            // later calls for the same type name reuse the list.
            if (!_constraintFieldsCache.TryGetValue(objectType.Name, out var fieldNames))
            {
                fieldNames = GatherFieldsFromConstraints(objectType.Name).Distinct().ToList();
                _constraintFieldsCache[objectType.Name] = fieldNames;
            }

            return fieldNames;
        }

        private IList<FieldName> GatherFieldsFromConstraints(ObjectTypeName objectTypeName)
        {
            var gatheredFieldNames = new List<FieldName>();

            foreach (var inApp in _inAppDefinitionRepository.InAppDefinitions)
            {
                // Skipped entries: apps without forms, forms without a constrained primary
                // data-object item, and items for another object type.
                if (inApp.Forms == null)
                {
                    continue;
                }

                foreach (var form in inApp.Forms.Values)
                {
                    var dataObjectContextItem = form.Context?.GetPrimaryItemOfType<DataObjectContextItemDefinition>();

                    if (dataObjectContextItem?.Constraint == null)
                    {
                        continue;
                    }

                    if (dataObjectContextItem.ObjectType?.Name != objectTypeName)
                    {
                        continue;
                    }

                    gatheredFieldNames.AddRange(dataObjectContextItem.Constraint.ReferencedFieldNames);
                }
            }

            return gatheredFieldNames;
        }

        private IEnumerable<FieldName> GetExtraFields(ObjectType objectType)
        {
            // Gguid is requested for every object type; Address objects also get the Deactivated
            // field.
            yield return FieldNames.Gguid;
            if (objectType.Name == ObjectTypeNames.Address)
            {
                yield return FieldNames.Address.Deactivated;
            }
        }

        private bool IsDatabaseField(FieldName fieldName, IObjectTypeDefinition objectTypeDefinition)
        {
            // A field missing from the definition is dropped, and so is a defined field that is
            // not marked as a database field.
            return objectTypeDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition) && fieldDefinition.IsDatabaseField;
        }
    }
}

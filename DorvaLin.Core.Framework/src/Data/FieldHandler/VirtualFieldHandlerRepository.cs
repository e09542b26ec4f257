/*
 * Builds a registry of virtual field handlers from app construct types marked as handlers and from
 * handler collection factories, storing each handler either globally by field name or under its
 * object type and field name. ExtendObjectTypeDefinitions then lets these handlers adjust or add
 * field definitions on the given object types. GetFieldHandler serves lookups, preferring a
 * type-specific handler over a global one. ResolveDependentFields expands a field into the fields
 * it ultimately rests on by following handler dependencies recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Collection;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public class VirtualFieldHandlerRepository : RegistryBase<VirtualFieldHandlerRepository.RepositoryData>, IVirtualFieldHandlerRepository
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        public VirtualFieldHandlerRepository(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
        }
        
        /// <summary>
        /// Both sequences are lazy: handler objects and factories are created, and each factory's
        /// Create is called, while this loop runs. Union drops repeated handler objects by their
        /// equality.
        /// </summary>
        protected sealed override void InitializeData()
        {
            foreach (var fieldHandler in CreateFieldHandlers().Union(CreateFieldHandlersFromFactories()))
            {
                AddVirtualFieldHandler(fieldHandler);
            }
        }

        private IEnumerable<IVirtualFieldHandler> CreateFieldHandlers() =>
            _appConstructTypeResolver.GetAppConstructTypes<VirtualFieldHandlerAttribute>().Select(CreateFieldHandler);

        /// <summary>
        /// Every factory may contribute any number of handlers, and they are flattened into one
        /// sequence.
        /// </summary>
        private IEnumerable<IVirtualFieldHandler> CreateFieldHandlersFromFactories() =>
            _appConstructTypeResolver.GetAppConstructTypes<VirtualFieldHandlerCollectionFactoryAttribute>()
                .Select(CreateFieldHandlerCollectionFactory)
                .SelectMany(factory => factory.Create());

        private IVirtualFieldHandler CreateFieldHandler(Type fieldHandlerType) =>
            _appConstructFactory.Create<IVirtualFieldHandler>(fieldHandlerType);

        private IVirtualFieldHandlerCollectionFactory CreateFieldHandlerCollectionFactory(
            Type fieldHandlerCollectionFactoryType) =>
            _appConstructFactory.Create<IVirtualFieldHandlerCollectionFactory>(fieldHandlerCollectionFactoryType);

        internal void AddVirtualFieldHandler(IVirtualFieldHandler fieldHandler)
        {
            // A handler meant for all object types goes into the global map; a later global
            // handler for the same field name replaces the earlier one.
            if (fieldHandler.ObjectTypeName == FieldHandlerConstants.AllObjectTypeNames)
            {
                Data.GlobalFieldHandlers[fieldHandler.FieldName] = fieldHandler;
            }
            else
            {
                Data.FieldHandlers.Set(fieldHandler.ObjectTypeName, fieldHandler.FieldName, fieldHandler);
            }
        }

        public void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions)
        {
            // Global handlers run first, so a type-specific handler for the same field sees and
            // can override what the global one set.
            ExtendObjectTypeDefinitionsWithGlobalFieldHandlers(objectTypeDefinitions);
            ExtendObjectTypeDefinitionsWithTypeSpecificFieldHandlers(objectTypeDefinitions);
        }

        private void ExtendObjectTypeDefinitionsWithGlobalFieldHandlers(
            IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions)
        {
            foreach (var fieldHandler in Data.GlobalFieldHandlers.Values)
            {
                foreach (var objectTypeDefinition in objectTypeDefinitions.Values)
                {
                    ExtendFieldDefinition(fieldHandler, objectTypeDefinition);
                }
            }
        }
        
        private void ExtendObjectTypeDefinitionsWithTypeSpecificFieldHandlers(
            IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions)
        {
            foreach (var typeName in Data.FieldHandlers.FirstLevelKeys)
            {
                // Object types that have handlers but no definition in the given dictionary are
                // skipped.
                if (Data.FieldHandlers.TryGetSecondLevelItems(
                        typeName,
                        out var fieldHandlers) && 
                    objectTypeDefinitions.TryGetValue(typeName, out var objectTypeDefinition))
                {
                    foreach (var fieldHandler in fieldHandlers.Values)
                    {
                        ExtendFieldDefinition(fieldHandler, objectTypeDefinition);
                    }
                }
            }
        }

        private void ExtendFieldDefinition(
            IVirtualFieldHandler fieldHandler,
            ObjectTypeDefinition objectTypeDefinition)
        {
            // Delegating handlers may create their field; plain handlers only adjust a field that
            // already exists.
            if (fieldHandler is IDelegatingFieldHandler delegatingFieldHandler)
            {
                ExtendFieldDefinitionWithDelegatingHandler(
                    objectTypeDefinition,
                    fieldHandler.FieldName,
                    delegatingFieldHandler);
            }
            else
            {
                ExtendFieldDefinitionWithHandler(objectTypeDefinition, fieldHandler);
            }
        }

        private void ExtendFieldDefinitionWithHandler(
            ObjectTypeDefinition objectTypeDefinition,
            IVirtualFieldHandler fieldHandler)
        {
            if (!objectTypeDefinition.Fields.TryGetValue(
                    fieldHandler.FieldName,
                    out var fieldDefinition))
            {
                return;
            }

            // With exactly one dependency and no display name of its own, the field borrows that
            // dependency's display name. The null-conditional skips handlers without dependencies.
            if (string.IsNullOrEmpty(fieldDefinition.DisplayName) && 
                fieldHandler.Dependencies?.FieldNames.Count == 1)
            {
                SetDisplayNameForDependentField(
                    objectTypeDefinition,
                    fieldHandler.Dependencies.FieldNames.First(),
                    fieldDefinition);
            }
            
            fieldHandler.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
        }

        private static void SetDisplayNameForDependentField(
            ObjectTypeDefinition objectTypeDefinition,
            FieldName dependentFieldName,
            FieldDefinition fieldDefinition)
        {
            // If the dependency field is absent, the display name stays empty.
            if (objectTypeDefinition.Fields.TryGetValue(
                dependentFieldName,
                out var dependentDefinition))
            {
               fieldDefinition.DisplayName = dependentDefinition.DisplayName;
            }
        }

        private void ExtendFieldDefinitionWithDelegatingHandler(
            ObjectTypeDefinition objectTypeDefinition,
            FieldName fieldName,
            IDelegatingFieldHandler fieldHandler)
        {
            // Without the delegated field nothing happens, and the delegating field is not created
            // either.
            if (!objectTypeDefinition.Fields.TryGetValue(
                    fieldHandler.DelegatedFieldName,
                    out var delegatedFieldDefinition))
            {
                return;
            }

            // A missing delegating field is created from the handler's own name and types and
            // added to the object type.
            if (!objectTypeDefinition.Fields.TryGetValue(
                    fieldName,
                    out var fieldDefinition))
            {
                fieldDefinition = new FieldDefinition(
                    fieldHandler.FieldName,
                    fieldHandler.FieldType,
                    fieldHandler.CustomFieldType);

                objectTypeDefinition.AddField(fieldDefinition);
            }

            // Runs before the handler's own extension, so the handler can still override the
            // copied display name and right.
            SetupFieldDelegation(fieldDefinition, delegatedFieldDefinition);

            fieldHandler.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
        }

        private void SetupFieldDelegation(
            FieldDefinition delegatingFieldDefinition,
            FieldDefinition delegatedFieldDefinition)
        {
            delegatingFieldDefinition.DisplayName = delegatedFieldDefinition.DisplayName;
            delegatingFieldDefinition.Right = delegatedFieldDefinition.Right;

            // Links back from the delegated field to the field that delegates to it.
            delegatedFieldDefinition.DelegatingFieldDefinition = delegatingFieldDefinition;
        }
        
        public IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            // Type-specific handlers win over global ones; null is returned when neither exists.
            if (!Data.FieldHandlers.TryGetValue(
                     objectTypeName,
                     fieldName,
                     out var fieldHandler) &&
                !Data.GlobalFieldHandlers.TryGetValue(fieldName, out fieldHandler))
            {
                return null;
            }

            // Stateful handlers get a fresh instance of the same runtime type on each call, so
            // callers never share their state; the registered instance serves only as the type to
            // create.
            return fieldHandler is IStatefulVirtualFieldHandler ?
                _appConstructFactory.Create<IVirtualFieldHandler>(fieldHandler.GetType()) :
                fieldHandler;
        }

        private IDictionary<FieldName, IVirtualFieldHandler> GetFieldHandlers(ObjectTypeName objectTypeName)
        {
            // Starts from the global handlers and lets type-specific ones replace them by field
            // name; a new dictionary is built on each call.
            var allFieldHandlers = new Dictionary<FieldName, IVirtualFieldHandler>(Data.GlobalFieldHandlers);
            
            if (Data.FieldHandlers.TryGetSecondLevelItems(
                    objectTypeName,
                    out var fieldHandlersByFieldName))
            {
                foreach (var fieldHandler in fieldHandlersByFieldName)
                {
                    allFieldHandlers[fieldHandler.Value.FieldName] = fieldHandler.Value;
                }
            }

            return allFieldHandlers;
        }
        
        public IEnumerable<FieldName> ResolveDependentFields(
            ObjectTypeName objectTypeName,
            FieldName fieldName)
        {
            var fieldHandlers = GetFieldHandlers(objectTypeName);
            // Distinct removes fields reached through more than one dependency path.
            return ResolveDependentFieldsFromFieldHandlers(fieldHandlers, fieldName).Distinct();
        }

        public IEnumerable<FieldName> ResolveDependentFields(
            ObjectTypeName objectTypeName,
            IEnumerable<FieldName> fields)
        {
            // Each field is resolved separately and the results are merged without repeats.
            return fields
                .Select(f => ResolveDependentFields(objectTypeName, f).ToList())
                .SelectMany(f => f)
                .Distinct();
        }

        private IEnumerable<FieldName> ResolveDependentFieldsFromFieldHandlers(
            IDictionary<FieldName, IVirtualFieldHandler> fieldHandlers,
            FieldName fieldName)
        {
            // A field with no handler, or with a custom database handler, is a leaf and resolves
            // to itself.
            if (fieldHandlers == null ||
                !fieldHandlers.TryGetValue(
                    fieldName,
                    out var fieldHandler) ||
                fieldHandler is ICustomDatabaseFieldHandler)
            {
                return fieldName.Yield();
            }

            // Otherwise the field is replaced by the resolution of its dependencies. If A depends
            // on B and C, B depends on C, and C has no handler, A resolves to C, C, which callers
            // reduce to C.
            return fieldHandler
                .Dependencies
                .FieldNames
                .Select(dependentFieldName =>
                    ResolveDependentFieldsFromFieldHandlers(fieldHandlers, dependentFieldName).ToList())
                .SelectMany(d => d);
        }

        /// <summary>
        /// Holds the registry state that InitializeData fills and all lookups read.
        /// </summary>
        public class RepositoryData
        {
            internal IDictionary<FieldName, IVirtualFieldHandler> GlobalFieldHandlers { get; } =
                new Dictionary<FieldName, IVirtualFieldHandler>();

            /// <summary>
            /// Keyed first by object type name, then by field name.
            /// </summary>
            internal TwoLevelKeyDictionary<ObjectTypeName, FieldName, IVirtualFieldHandler> FieldHandlers { get; } =
                new TwoLevelKeyDictionary<ObjectTypeName, FieldName, IVirtualFieldHandler>();

            internal IList<IVirtualFieldHandlerCollectionFactory> FieldHandlerCollectionFactories { get; } =
                new List<IVirtualFieldHandlerCollectionFactory>();
        }
    }
}

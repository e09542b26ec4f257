/*
 * Holds object type definitions and resolves them by name or by object type. Try methods report a
 * miss through their bool result, while ResolveByObjectTypeName throws instead. Definitions enter
 * through SetDefinitions. Metadata, schema and sync info are attached per type name by
 * ConfigureMetadata, and stub definitions can be created for object types or for type names.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace DorvaLin.Core.DSL.Model
{
    public interface IObjectTypeDefinitionRepository
    {
        IReadOnlyCollection<ObjectType> ObjectTypes { get; }
        IReadOnlyCollection<ObjectTypeName> ObjectTypeNames { get; }
        IReadOnlyCollection<IObjectTypeDefinition> ObjectTypeDefinitions { get; }

        /// <summary>
        /// CommandParametersDefinition calls this and treats a false result as no object type.
        /// </summary>
        bool TryGetObjectType(ObjectTypeName objectTypeName, out ObjectType objectType);
        bool TryGetObjectTypeDefinition(ObjectTypeName objectTypeName, out IObjectTypeDefinition objectTypeDefinition);
        bool TryGetObjectTypeDefinition(ObjectType objectType, out IObjectTypeDefinition objectTypeDefinition);
        /// <summary>
        /// The definition of the type; a type without definition throws DefinitionNotFoundException.
        /// </summary>
        ObjectTypeDefinition ResolveByObjectTypeName(ObjectTypeName objectTypeName);
        /// <summary>
        /// The ObjectType counterpart of ResolveByObjectTypeName.
        /// </summary>
        ObjectTypeDefinition ResolveByObjectType(ObjectType objectType);
        ObjectTypeDefinition CreateFallbackObjectTypeDefinition(ObjectTypeName objectTypeName);
        void SetDefinitions(IEnumerable<IObjectTypeDefinition> definitions);

        /// <summary>
        /// Attaches metadata to one type name. The two flags suppress creation and editing for that
        /// type.
        /// </summary>
        void ConfigureMetadata(
            ObjectTypeName objectTypeName,
            DataObjectDescription dataObjectDescription,
            LorleRix.DomainEntity.Schema.Schema schema,
            SyncInfo syncInfo,
            AddressFieldRelationList addressFieldRelations,
            bool suppressCreation,
            bool suppressEditing);

        /// <summary>
        /// The overloads take object types or only type names.
        /// </summary>
        void ConfigureStubObjectTypeDefinitions(IEnumerable<ObjectType> objectTypes);
        void ConfigureStubObjectTypeDefinitions(IEnumerable<ObjectTypeName> objectTypesNames);
    }
}

/*
 * Holds the object type definitions by name and fills gaps with stub definitions. SetDefinitions
 * replaces the whole set. ConfigureMetadata and the two ConfigureStubObjectTypeDefinitions
 * overloads only add definitions for names not yet present and never replace one;
 * ConfigureMetadata then passes the metadata to the stored definition. Lookups by name or by
 * ObjectType all go through TryGetObjectTypeDefinition, and the Resolve methods turn a miss into a
 * DefinitionNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// The object type definitions by object type name. Types that are referenced but not defined
    /// get stub definitions, so a lookup always finds a type once it was configured.
    /// </summary>
    public class ObjectTypeDefinitionRepository : IObjectTypeDefinitionRepository
    {
        /// <summary>
        /// The app id of stub definitions: any app.
        /// </summary>
        private const string StubAppId = "*";

        private readonly Dictionary<ObjectTypeName, IObjectTypeDefinition> _definitions = new Dictionary<ObjectTypeName, IObjectTypeDefinition>();

        /// <summary>
        /// Each of these three properties copies the current contents into a new array, so a
        /// caller's collection does not change when definitions are later set or added.
        /// </summary>
        public IReadOnlyCollection<ObjectType> ObjectTypes => _definitions.Values.Select(definition => definition.ObjectType).ToArray();

        public IReadOnlyCollection<ObjectTypeName> ObjectTypeNames => _definitions.Keys.ToArray();

        public IReadOnlyCollection<IObjectTypeDefinition> ObjectTypeDefinitions => _definitions.Values.ToArray();

        public bool TryGetObjectType(ObjectTypeName objectTypeName, out ObjectType objectType)
        {
            // Also gives false when a definition exists but its ObjectType is null.
            objectType = TryGetObjectTypeDefinition(objectTypeName, out var definition) ? definition.ObjectType : null;
            return objectType != null;
        }

        public bool TryGetObjectTypeDefinition(ObjectTypeName objectTypeName, out IObjectTypeDefinition objectTypeDefinition)
        {
            objectTypeDefinition = null;
            // A null name gives false without a dictionary lookup, which would throw on a null
            // key.
            return objectTypeName != null && _definitions.TryGetValue(objectTypeName, out objectTypeDefinition);
        }

        public bool TryGetObjectTypeDefinition(ObjectType objectType, out IObjectTypeDefinition objectTypeDefinition)
        {
            return TryGetObjectTypeDefinition(objectType?.Name, out objectTypeDefinition);
        }

        public ObjectTypeDefinition ResolveByObjectTypeName(ObjectTypeName objectTypeName)
        {
            if (!TryGetObjectTypeDefinition(objectTypeName, out var definition))
            {
                // A null name or a null ObjectType ends here too, since the lookup gives false for
                // it.
                throw new DefinitionNotFoundException("ObjectType", objectTypeName);
            }

            // The cast throws if the stored definition is an IObjectTypeDefinition other than an
            // ObjectTypeDefinition.
            return (ObjectTypeDefinition)definition;
        }

        public ObjectTypeDefinition ResolveByObjectType(ObjectType objectType)
        {
            return ResolveByObjectTypeName(objectType?.Name);
        }

        public ObjectTypeDefinition CreateFallbackObjectTypeDefinition(ObjectTypeName objectTypeName)
        {
            // Only builds the stub, with app id "*"; the caller stores it if needed.
            return new ObjectTypeDefinition(StubAppId, ObjectType.CreateWithAppIdAndTypeName(StubAppId, objectTypeName));
        }

        /// <summary>
        /// Replaces all definitions; of two definitions for one name the later wins.
        /// </summary>
        public void SetDefinitions(IEnumerable<IObjectTypeDefinition> definitions)
        {
            // Clearing first drops stubs added by earlier Configure calls; a null sequence leaves
            // the repository empty.
            _definitions.Clear();
            foreach (var definition in definitions ?? Enumerable.Empty<IObjectTypeDefinition>())
            {
                _definitions[definition.ObjectType.Name] = definition;
            }
        }

        /// <summary>
        /// Adds the server's metadata to the definition of the type; a type without definition gets
        /// a stub first.
        /// </summary>
        public void ConfigureMetadata(ObjectTypeName objectTypeName, DataObjectDescription dataObjectDescription,
            LorleRix.DomainEntity.Schema.Schema schema, SyncInfo syncInfo, AddressFieldRelationList addressFieldRelations,
            bool suppressCreation, bool suppressEditing)
        {
            if (!TryGetObjectTypeDefinition(objectTypeName, out var definition))
            {
                definition = CreateFallbackObjectTypeDefinition(objectTypeName);
                // Stored before configuring, so the metadata lands on the same definition that
                // later lookups return.
                _definitions[objectTypeName] = definition;
            }

            definition.ConfigureMetadata(dataObjectDescription, schema, syncInfo, addressFieldRelations, suppressCreation, suppressEditing);
        }

        public void ConfigureStubObjectTypeDefinitions(IEnumerable<ObjectType> objectTypes)
        {
            // Where is evaluated while the loop adds entries, so a type listed twice is stubbed
            // once: its second occurrence finds the key the first added. Existing definitions are
            // kept, and the stub takes the type's own app id.
            foreach (var objectType in objectTypes.Where(type => type != null && !_definitions.ContainsKey(type.Name)))
            {
                _definitions[objectType.Name] = new ObjectTypeDefinition(objectType.AppId, objectType);
            }
        }

        public void ConfigureStubObjectTypeDefinitions(IEnumerable<ObjectTypeName> objectTypesNames)
        {
            foreach (var objectTypeName in objectTypesNames.Where(name => name != null && !_definitions.ContainsKey(name)))
            {
                // Unlike the overload above, stubs built from a bare name get app id "*".
                _definitions[objectTypeName] = CreateFallbackObjectTypeDefinition(objectTypeName);
            }
        }
    }
}

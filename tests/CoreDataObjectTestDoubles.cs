using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;

namespace DorvaLin.Tests
{
    // Empty parts of CoreDataObjectFactory for the tests that build records through it.
    internal sealed class NoHandlers : IVirtualFieldHandlerRepository
    {
        public void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions) { }
        public IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName) => null;
        public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, FieldName fieldName) => new[] { fieldName };
        public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, IEnumerable<FieldName> fields) => fields;
    }

    internal sealed class NoListeners : ICoreDataObjectListenerCollectionFactory
    {
        public IReadOnlyCollection<ICoreDataObjectListener> Create(ObjectTypeName objectTypeName, bool editingObject) => new ICoreDataObjectListener[0];
    }

    internal sealed class NoSuggestions : ISuggestionProviderRepository
    {
        public bool HasSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition) => false;
        public ISuggestionProvider GetSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition) => null;
    }

    internal static class TestRecords
    {
        // A record factory over the given object type definitions and the empty parts above (or the given listeners).
        public static CoreDataObjectFactory Factory(ObjectTypeDefinitionRepository definitions, ICoreDataObjectListenerCollectionFactory listeners = null) =>
            new CoreDataObjectFactory(null, new NoHandlers(), definitions, null, listeners ?? new NoListeners(), null, null,
                new NoSuggestions(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
    }
}

using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The context matcher 021 registers, importing a record that one screen exports into the
    /// entries of the next screen's context definition.
    /// </summary>
    public class DslViewModelContextMatcherTests
    {
        [Fact]
        public void RecordIsImportedOnlyIntoEntriesOfItsTypeAndAMissingRequiredEntryFailsTheMatch()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { (ObjectTypeName) "ADDRESS", (ObjectTypeName) "TASK" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            definitions.TryGetObjectType("TASK", out ObjectType taskType);
            // Services that creating a record does not reach are null.
            var factory = new CoreDataObjectFactory(null, null, definitions, null, new NoListeners(), null, null,
                new NoSuggestions(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var exportedItem = new DataObjectContextItem(null, factory);
            exportedItem.InitializeFromDataObject(factory.Create(new DataObject((ObjectTypeName) "ADDRESS"), addressType));
            var exported = new ExportedContext().ExportMain(exportedItem);
            var matcher = new ContextMatcher(null);

            var withOptionalTask = new ContextDefinition();
            withOptionalTask.Add(new ContextEntryDefinition("address", new DataObjectContextItemDefinition(addressType)) { Imported = true });
            withOptionalTask.Add(new ContextEntryDefinition("task", new DataObjectContextItemDefinition(taskType)) { Imported = true, Optional = true });
            var match = matcher.MatchTransitionContext(exported, withOptionalTask);

            Assert.True(match.Success);
            var import = Assert.Single(match.Imports);
            Assert.Equal("address", import.ImportName);
            Assert.Same(exportedItem, import.ContextItem);

            var requiringTask = new ContextDefinition();
            requiringTask.Add(new ContextEntryDefinition("task", new DataObjectContextItemDefinition(taskType)) { Imported = true });
            Assert.False(matcher.MatchTransitionContext(exported, requiringTask).Success);
        }
    }
}

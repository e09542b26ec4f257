/*
 * Covers two separate behaviours: ContextMatcher importing an exported address record into the
 * entries of a context definition, and the result caching of
 * AsyncFieldListeningConditionHandlerBase, seen through a subclass whose background computations
 * stay pending until the test completes them.
 */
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
            // Stub types for address and task; the exported context will hold one address record,
            // built from an empty address data object, as its main item.
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { (ObjectTypeName) "ADDRESS", (ObjectTypeName) "TASK" });
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            definitions.TryGetObjectType("TASK", out ObjectType taskType);
            // Services that creating a record does not reach are null.
            var factory = new CoreDataObjectFactory(null, null, definitions, null, new NoListeners(), null, null,
                new NoSuggestions(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var exportedItem = new DataObjectContextItem(null, factory);
            exportedItem.InitializeFromDataObject(factory.Create(new DataObject((ObjectTypeName) "ADDRESS"), addressType));
            // ExportMain places the address item into the exported context that the matcher reads.
            var exported = new ExportedContext().ExportMain(exportedItem);
            var matcher = new ContextMatcher(null);

            var withOptionalTask = new ContextDefinition();
            withOptionalTask.Add(new ContextEntryDefinition("address", new DataObjectContextItemDefinition(addressType)) { Imported = true });
            withOptionalTask.Add(new ContextEntryDefinition("task", new DataObjectContextItemDefinition(taskType)) { Imported = true, Optional = true });
            // A required address entry and an optional task entry: the address entry finds an
            // exported item of its type, the task entry finds none.
            var match = matcher.MatchTransitionContext(exported, withOptionalTask);

            Assert.True(match.Success);
            var import = Assert.Single(match.Imports);
            Assert.Equal("address", import.ImportName);
            // The import carries the exported item itself, not a copy.
            Assert.Same(exportedItem, import.ContextItem);

            var requiringTask = new ContextDefinition();
            requiringTask.Add(new ContextEntryDefinition("task", new DataObjectContextItemDefinition(taskType)) { Imported = true });
            // With a required task entry and no task exported, the match fails.
            Assert.False(matcher.MatchTransitionContext(exported, requiringTask).Success);
        }
    }

    /// <summary>
    /// AsyncFieldListeningConditionHandlerBase: a background result, once ready, stands until a field changes.
    /// </summary>
    public class DslViewModelAsyncConditionTests
    {
        /// <summary>
        /// Each CalculateConditionResultAsync call adds a TaskCompletionSource and returns its
        /// task, so the test counts computations and decides when each finishes; the condition
        /// listens to no fields.
        /// </summary>
        private sealed class PendingCondition : DorvaLin.Core.DSL.ViewModel.Condition.Handler.AsyncFieldListeningConditionHandlerBase
        {
            public List<System.Threading.Tasks.TaskCompletionSource<bool>> Computations { get; } = new List<System.Threading.Tasks.TaskCompletionSource<bool>>();

            public PendingCondition() : base(null) { }

            protected override IEnumerable<FieldName> Fields => new FieldName[0];

            /// <summary>
            /// Calls the base class's synchronous entry with null for both arguments.
            /// </summary>
            public bool Evaluate() => CalculateConditionResult(null, null);

            protected override System.Threading.Tasks.Task<bool> CalculateConditionResultAsync(ICoreDataObject coreDataObject)
            {
                Computations.Add(new System.Threading.Tasks.TaskCompletionSource<bool>());
                return Computations.Last().Task;
            }
        }

        [Fact]
        public void AFinishedResultIsReportedAgainWithoutANewComputation()
        {
            var condition = new PendingCondition();

            // The first evaluation starts a computation and answers false while it is pending.
            Assert.False(condition.Evaluate());
            condition.Computations.Single().SetResult(true);

            Assert.True(condition.Evaluate());
            Assert.True(condition.Evaluate());
            // After SetResult(true) both evaluations answer true from the finished result, and
            // Single proves no second computation started.
            Assert.Single(condition.Computations);
        }
    }
}

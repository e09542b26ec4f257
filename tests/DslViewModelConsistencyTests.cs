/*
 * Drives the start, end and duration consistency rules of task and to-do records held for editing.
 * Listeners come from the real CoreDataObjectListenerCollectionFactory, built from the command
 * handler tests' assembly repository and GwServerConfiguration, then filtered down to
 * ConsistencyRuleListener instances. Each test builds a record from a stored start, end and
 * duration in days, sets one field, then reads all three back to see what the rules moved.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server.Configuration;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The start/end/duration rules of tasks and to-dos on records being edited, with the listeners found and built as
    /// CoreDataObjectListenerCollectionFactory does for the gW backend (the other listeners of these types are left out).
    /// </summary>
    public class DslViewModelConsistencyStartEndDurationTests
    {
        /// <summary>Builds a listener with the duration converter and its other services left null.</summary>
        private class DurationConverterAppConstructFactory : IAppConstructFactory
        {
            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation>() where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
                => Create<TAppConstruct>(typeof(TAppConstructImplementation));

            /// <summary>
            /// Passes a DurationConverter for any IDurationConverter parameter of the first public
            /// constructor and null for every other parameter.
            /// </summary>
            public TAppConstruct Create<TAppConstruct>(Type appConstructImplementationType) where TAppConstruct : class
            {
                var constructor = appConstructImplementationType.GetConstructors().First();
                return (TAppConstruct) constructor.Invoke(constructor.GetParameters()
                    .Select(parameter => parameter.ParameterType == typeof(IDurationConverter) ? new DurationConverter(null) : null).ToArray());
            }

            public TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(TParam parameter) where TAppConstruct : class where TAppConstructImplementation : class, TAppConstruct
                => throw new NotSupportedException();
        }

        private class ConsistencyListeners : ICoreDataObjectListenerCollectionFactory
        {
            private readonly CoreDataObjectListenerCollectionFactory _listeners = new CoreDataObjectListenerCollectionFactory(
                new AppConstructTypeResolver(new DslViewModelCommandHandlerTests.ViewModelAssemblyRepository(), new GwServerConfiguration()), new DurationConverterAppConstructFactory());

            /// <summary>
            /// OfType keeps only ConsistencyRuleListener instances and drops the other listeners
            /// built for the type.
            /// </summary>
            public System.Collections.Generic.IReadOnlyCollection<ICoreDataObjectListener> Create(ObjectTypeName objectTypeName, bool editingObject)
                => _listeners.Create(objectTypeName, editingObject).OfType<ConsistencyRuleListener>().ToArray();
        }

        /// <summary>
        /// 10:00 on a fixed day; every expected value is an offset from it, so results do not
        /// depend on the clock.
        /// </summary>
        private static readonly DateTime Ten = new DateTime(2026, 12, 14, 10, 0, 0);

        /// <summary>
        /// Stores duration in days as end minus start, so two hours become 2 / 24, about 0.083; the
        /// duration field is declared through a FieldDescription of type DOUBLE with the DURATION
        /// format option.
        /// </summary>
        private static ICoreDataObject CreateEditingRecord(ObjectTypeName objectTypeName, DateTime start, DateTime end)
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { objectTypeName });
            var definition = definitions.ResolveByObjectTypeName(objectTypeName);
            definition.AddField(new FieldDefinition(FieldNames.StartDt, FieldType.DateTime) { Right = FieldRight.Full, IsDatabaseField = true });
            definition.AddField(new FieldDefinition(FieldNames.EndDt, FieldType.DateTime) { Right = FieldRight.Full, IsDatabaseField = true });
            definition.AddField(new FieldDefinition(new FieldDescription(FieldNames.Duration, "DOUBLE", null, null, FieldRight.Full, null, null, null,
                null, null, null, null, null, FormatOption.DURATION, null, null, null, null, null, null, null, null, null, null)));
            definitions.TryGetObjectType(objectTypeName, out ObjectType objectType);

            var stored = new DataObject(objectTypeName);
            stored.SetField(FieldNames.StartDt, start);
            stored.SetField(FieldNames.EndDt, end);
            stored.SetField(FieldNames.Duration, (end - start).TotalDays);

            var factory = TestRecords.Factory(definitions, new ConsistencyListeners());
            return factory.CloneForEditing(factory.Create(stored, objectType));
        }

        private static (DateTime? Start, DateTime? End, double? Duration) Values(ICoreDataObject record) =>
            (record[FieldNames.StartDt].GetValue<DateTime?>(), record[FieldNames.EndDt].GetValue<DateTime?>(), record[FieldNames.Duration].GetValue<double?>());

        [Fact]
        public void ATaskKeepsItsLengthWhenStartMovesAndIsOneDayLongWhenItsEndIsPutBeforeItsStart()
        {
            var task = CreateEditingRecord("TASK", Ten, Ten.AddHours(2));

            task[FieldNames.StartDt].SetValue((DateTime?) Ten.AddHours(1));
            // Moving start from 10:00 to 11:00 keeps the two-hour length, so end follows from
            // 12:00 to 13:00.
            Assert.Equal((Ten.AddHours(1), Ten.AddHours(3), 2 / 24.0), Values(task));

            task[FieldNames.EndDt].SetValue((DateTime?) Ten.AddHours(4));
            // Moving end to 14:00 leaves start at 11:00 and stretches duration to three hours, 3 /
            // 24.
            Assert.Equal((Ten.AddHours(1), Ten.AddHours(4), 3 / 24.0), Values(task));

            task[FieldNames.EndDt].SetValue((DateTime?) Ten);
            // End 10:00 now lies before start 11:00, so start drops to 10:00 of the day before and
            // duration becomes one full day, 1.0.
            Assert.Equal((Ten.AddDays(-1), Ten, 1.0), Values(task));

            task[FieldNames.Duration].SetValue((double?) 0.5);
            // Setting duration to half a day keeps start and moves end to 22:00 of the day before,
            // start plus 0.5.
            Assert.Equal((Ten.AddDays(-1), Ten.AddDays(-0.5), 0.5), Values(task));
        }

        [Fact]
        public void AToDoInGwMovesItsStartWithItsEndAndItsEndOnlyWhenTheStartPassesIt()
        {
            var todo = CreateEditingRecord("TODO", Ten, Ten.AddDays(2));

            todo[FieldNames.EndDt].SetValue((DateTime?) Ten.AddDays(3));
            // End moves from day 2 to day 3 and pulls start along from day 0 to day 1, keeping the
            // two-day duration.
            Assert.Equal((Ten.AddDays(1), Ten.AddDays(3), 2.0), Values(todo));

            todo[FieldNames.StartDt].SetValue((DateTime?) Ten.AddDays(2));
            // Start moved to day 2 is still before end on day 3, so end holds and duration shrinks
            // to 1.0.
            Assert.Equal((Ten.AddDays(2), Ten.AddDays(3), 1.0), Values(todo));

            todo[FieldNames.StartDt].SetValue((DateTime?) Ten.AddDays(5));
            // Start moved to day 5 passes end on day 3, so end moves to day 6, keeping the last
            // one-day duration.
            Assert.Equal((Ten.AddDays(5), Ten.AddDays(6), 1.0), Values(todo));
        }
    }
}

/*
 * Exercises the time record's charge-time extension against a real editing copy of a time record,
 * not a fake one. The helper builds a definition repository with stub definitions. It adds the
 * actual-time and charge-time decimal fields, stores the given values and returns the record as
 * CoreDataObjectFactory clones it for editing. The test captures the action button the extension
 * registers on a faked field view model. It then attaches the extension to two records in turn,
 * presses the button and detaches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The time record's charge-time field extension (FieldWidgetExtensionFactory) on a record as
    /// CoreDataObjectFactory builds it for editing.
    /// </summary>
    public class DslViewModelMissingTimeRecordChargeDurationTests
    {
        /// <summary>
        /// Builds an editable time record; a null actualTime leaves REALTIME unset, which is how
        /// the empty case is modelled.
        /// </summary>
        private static ICoreDataObject CreateEditingTimeRecord(decimal? actualTime, decimal chargeTime)
        {
            // The stub definitions give the time record type a definition the test can extend with
            // the two decimal fields the extension reads and writes.
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.TimeRecord });
            var definition = definitions.ResolveByObjectTypeName(ObjectTypeNames.TimeRecord);
            // Both fields get full rights and count as database fields, so the editing copy
            // accepts writes to them.
            definition.AddField(new FieldDefinition("REALTIME", FieldType.Decimal) { Right = FieldRight.Full, IsDatabaseField = true });
            definition.AddField(new FieldDefinition("CHARGETIME", FieldType.Decimal) { Right = FieldRight.Full, IsDatabaseField = true });
            // The ObjectType is fetched only after the fields are added, so the created record
            // knows both of them.
            definitions.TryGetObjectType(ObjectTypeNames.TimeRecord, out ObjectType objectType);

            var stored = new DataObject(ObjectTypeNames.TimeRecord);
            if (actualTime.HasValue)
            {
                stored.SetField("REALTIME", actualTime.Value);
            }
            stored.SetField("CHARGETIME", chargeTime);

            // Services that creating a record and editing its fields do not reach are null.
            var factory = TestRecords.Factory(definitions);
            // Create wraps the stored DataObject, and CloneForEditing yields the copy whose fields
            // the button changes.
            return factory.CloneForEditing(factory.Create(stored, objectType));
        }

        [Fact]
        public async Task TakeoverButtonCopiesActualTimeIntoChargeTimeAndLeavesItWhenActualTimeIsEmpty()
        {
            // Only AddActionButton is answered, and the answer keeps each button passed in, so the
            // test can press it later.
            var (fieldViewModel, fieldFake) = DslViewModelAddressDuplicateCheckTests.Fake<IExtensibleFieldViewModel>.Create();
            var buttons = new List<FieldActionButtonViewModel>();
            fieldFake.Answers["AddActionButton"] = args => { buttons.Add((FieldActionButtonViewModel) args[0]); return null; };

            // The extension registers its button while it is constructed, before any record is
            // attached; the two null parameters are not reached here.
            var extension = new TimeRecordChargeDurationFieldWidgetExtension(new FieldWidgetExtensionParameters(fieldViewModel, null, null));
            // Exactly one button must have been added by the constructor.
            var button = Assert.Single(buttons);

            // Actual time 2.5 and charge time 1: one press sets the charge time to 2.5.
            var record = CreateEditingTimeRecord(2.5m, 1m);
            extension.OnFieldAttached(record);
            await button.ExecuteCommand.ExecuteAsync(null);
            Assert.Equal(2.5m, record["CHARGETIME"].GetValue<decimal?>());

            // Actual time empty and charge time 1: the press leaves 1 in place.
            var withoutActualTime = CreateEditingTimeRecord(null, 1m);
            extension.OnFieldAttached(withoutActualTime);
            await button.ExecuteCommand.ExecuteAsync(null);
            Assert.Equal(1m, withoutActualTime["CHARGETIME"].GetValue<decimal?>());

            // Once detached, a press writes nowhere.
            extension.OnFieldDetached();
            await button.ExecuteCommand.ExecuteAsync(null);
            // The first record still reads 2.5 after the detached press.
            Assert.Equal(2.5m, record["CHARGETIME"].GetValue<decimal?>());
        }
    }
}

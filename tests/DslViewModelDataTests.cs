/*
 * Reads and writes virtual and stored fields on records that CoreDataObjectFactory builds and
 * clones for editing, with virtual field handlers handed out by a local repository in place of
 * VirtualFieldHandlerRepository. A handler computes a virtual field from stored ones, such as
 * phone call state from status and direction, or formatted dates through a DateFormatter with
 * pinned culture and clock, and may split a written value back into them. Other tests cover the
 * open variant's before-save field removal, the opportunity total kept by
 * OpportunityPositionTreeGw over dependent positions, and the position helper's product reset.
 * Fakes from the duplicate check tests answer calls by member name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using VelreRa.Util;
using Xunit;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Field editing on records as CoreDataObjectFactory builds them, with the view model part's
    /// virtual field handlers plugged in the way VirtualFieldHandlerRepository hands them out.
    /// </summary>
    public class DslViewModelDataFieldEditingTests
    {
        /// <summary>
        /// Hands out the given virtual field handlers by object type and field name, the first
        /// match winning, and leaves object type definitions unextended.
        /// </summary>
        private sealed class HandlerRepository : IVirtualFieldHandlerRepository
        {
            private readonly IVirtualFieldHandler[] _handlers;

            public HandlerRepository(params IVirtualFieldHandler[] handlers)
            {
                _handlers = handlers;
            }

            public void ExtendObjectTypeDefinitions(IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> objectTypeDefinitions) { }

            public IVirtualFieldHandler GetFieldHandler(ObjectTypeName objectTypeName, FieldName fieldName) =>
                _handlers.FirstOrDefault(handler => handler.ObjectTypeName == objectTypeName && handler.FieldName == fieldName);

            /// <summary>
            /// Returns the dependencies of the field's handler, or the field itself when it has
            /// none: ISCOMPANY with AddressIsCompanyFieldHandlerGw gives GWISCOMPANY and
            /// GWISCONTACT, while NAME gives NAME.
            /// </summary>
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, FieldName fieldName) =>
                GetFieldHandler(objectTypeName, fieldName)?.Dependencies.FieldNames ?? (IEnumerable<FieldName>) new[] { fieldName };

            /// <summary>
            /// Expands each field and removes repeats, so a field that several handlers depend on
            /// appears once.
            /// </summary>
            public IEnumerable<FieldName> ResolveDependentFields(ObjectTypeName objectTypeName, IEnumerable<FieldName> fields) =>
                fields.SelectMany(field => ResolveDependentFields(objectTypeName, field)).Distinct();
        }

        /// <summary>
        /// Adds the given fields to a stub definition of the one type, builds the record from the
        /// stored data object and returns its editing clone, on which the tests' writes show up as
        /// dirty fields of the wrapped saving object.
        /// </summary>
        private static ICoreDataObject CreateEditingRecord(ObjectTypeName objectTypeName, DataObject stored,
            IEnumerable<FieldDefinition> fields, params IVirtualFieldHandler[] handlers)
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { objectTypeName });
            var definition = definitions.ResolveByObjectTypeName(objectTypeName);
            foreach (var field in fields)
            {
                definition.AddField(field);
            }

            definitions.TryGetObjectType(objectTypeName, out ObjectType objectType);
            // Services that creating a record and editing its fields do not reach are null.
            var factory = new CoreDataObjectFactory(null, new HandlerRepository(handlers), definitions, null, new NoListeners(), null, null,
                new NoSuggestions(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            return factory.CloneForEditing(factory.Create(stored, objectType));
        }

        [Fact]
        public void PhoneCallStateIsReadFromStatusAndDirectionAndWritingItSplitsItBackIntoBoth()
        {
            var stored = new DataObject((ObjectTypeName) "GWPHONECALL");
            stored.SetField("STATUS", "not_proceeded");
            stored.SetField("DIRECTION", "go_in");
            var stateField = new FieldDefinition("STATE", FieldType.String) { Right = FieldRight.Full };
            // STATE is defined on the record, but its value comes from
            // PhoneCallStateFieldHandlerOpen.
            var record = CreateEditingRecord("GWPHONECALL", stored, new[] { stateField }, new PhoneCallStateFieldHandlerOpen());

            // Stored STATUS not_proceeded with DIRECTION go_in reads as missed_call.
            Assert.Equal("missed_call", record["STATE"].GetValue<string>());

            record["STATE"].SetValue("finished_call");

            // Writing finished_call splits into STATUS proceeded and DIRECTION go_out, and reading
            // STATE again combines them back.
            Assert.Equal("proceeded", record["STATUS"].GetValue<string>());
            Assert.Equal("go_out", record["DIRECTION"].GetValue<string>());
            Assert.Equal("finished_call", record["STATE"].GetValue<string>());
            Assert.True(record.TryGetWrappedSavingDataObject(out var saving));
            // Both underlying fields are marked dirty on the saving object behind the editing
            // record.
            Assert.True(saving.IsFieldDirty("STATUS"));
            Assert.True(saving.IsFieldDirty("DIRECTION"));

            // A state the list does not know is stored as a pending outgoing call.
            record["STATE"].SetValue("no_such_state");
            Assert.Equal("open", record["STATUS"].GetValue<string>());
            Assert.Equal("pending_call", record["STATE"].GetValue<string>());
        }

        [Fact]
        public void CheckedSettingCutsTextToTheFieldsMaximumLengthAndLeavesReadOnlyFieldsUnchanged()
        {
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField("NAME", "Old");
            stored.SetField("TOWN1", "Bonn");
            // NAME allows five characters with full rights; TOWN1 has read rights alone.
            var name = new FieldDefinition("NAME", FieldType.String) { Right = FieldRight.Full, MaximumLength = 5, IsDatabaseField = true };
            var town = new FieldDefinition("TOWN1", FieldType.String) { Right = FieldRight.Read, IsDatabaseField = true };
            var record = CreateEditingRecord("ADDRESS", stored, new[] { name, town });

            // CheckRightAndSetValue cuts the nine-letter value to its first five letters; on the
            // read-only field the write is dropped without an exception.
            record["NAME"].CheckRightAndSetValue("Schneider");
            record["TOWN1"].CheckRightAndSetValue("Berlin");

            Assert.Equal("Schne", record["NAME"].GetValue<string>());
            Assert.Equal("Bonn", record["TOWN1"].GetValue<string>());
        }

        [Fact]
        public void GwAddressCountsAsCompanyOnlyWhenTheCompanyFlagIsSetWithoutTheContactFlag()
        {
            var handler = new AddressIsCompanyFieldHandlerGw();
            // Builds a new record for each flag pair with the shared handler and reads the virtual
            // ISCOMPANY field.
            bool IsCompany(bool companyFlag, bool contactFlag)
            {
                var stored = new DataObject((ObjectTypeName) "ADDRESS");
                stored.SetField("GWISCOMPANY", companyFlag);
                stored.SetField("GWISCONTACT", contactFlag);
                var isCompany = new FieldDefinition("ISCOMPANY", FieldType.Boolean) { Right = FieldRight.Full };
                return CreateEditingRecord("ADDRESS", stored, new[] { isCompany }, handler)["ISCOMPANY"].GetValue<bool>();
            }

            // Of the three pairs, only company flag set with contact flag clear counts as a
            // company.
            Assert.True(IsCompany(true, false));
            Assert.False(IsCompany(true, true));
            Assert.False(IsCompany(false, false));
            // Dependencies lists the two stored flags in this order; Assert.Equal compares
            // sequences, so order matters.
            Assert.Equal(new FieldName[] { "GWISCOMPANY", "GWISCONTACT" }, handler.Dependencies.FieldNames);
        }

        [Fact]
        public async System.Threading.Tasks.Task OpenPositionDropsTheFieldsTheServerRejectsBeforeItIsSaved()
        {
            var stored = new DataObject((ObjectTypeName) "GWOPPORTUNITYPOS");
            stored.SetField("ISGROUP", true);
            stored.SetField("POSITIONINGROUP", 2);
            stored.SetField("FOREIGNEDITPERMISSION", 1);
            stored.SetField("QUANTITY", 3m);
            // No field definitions are added: the listener works on the stored fields of the
            // wrapped data object.
            var record = CreateEditingRecord("GWOPPORTUNITYPOS", stored, new FieldDefinition[0]);

            // OnBeforeSave of the open listener removes ISGROUP, POSITIONINGROUP and
            // FOREIGNEDITPERMISSION from the wrapped data object and leaves QUANTITY.
            await new DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin.OpportunityPositionFieldRemoveListenerOpen().OnBeforeSave(record);

            Assert.False(record.WrappedDataObject.ContainsField("ISGROUP"));
            Assert.False(record.WrappedDataObject.ContainsField("POSITIONINGROUP"));
            Assert.False(record.WrappedDataObject.ContainsField("FOREIGNEDITPERMISSION"));
            Assert.True(record.WrappedDataObject.ContainsField("QUANTITY"));
        }

        [Fact]
        public void OpenDurationOnlyTimeRecordShowsTheStartDateWithoutItsTime()
        {
            var device = Fake<IDeviceInfoProvider>.Create();
            // The invariant culture writes short dates month first with two digits each; the clock
            // is pinned so output does not follow the real time.
            device.Fake.Answers["get_FormatCulture"] = args => DeviceCulture.FromCultureInfo(CultureInfo.InvariantCulture);
            var clock = Fake<IDateTimeInfoProvider>.Create();
            clock.Fake.Answers["get_Now"] = args => new DateTime(2026, 6, 1, 9, 0, 0);
            var handler = new TimeRecordingDurationOnlyDateFieldHandlerOpen(new DateFormatter(device.Instance, clock.Instance));
            var stored = new DataObject(ObjectTypeNames.TimeRecord);
            stored.SetField("START_DT", new DateTime(2024, 3, 4, 14, 30, 0));
            var field = new FieldDefinition("DURATIONONLYDATE", FieldType.String) { Right = FieldRight.Full };

            var record = CreateEditingRecord(ObjectTypeNames.TimeRecord, stored, new[] { field }, handler);

            // The stored start shows as 03/04/2024, month before day and without its 14:30 time.
            Assert.Equal("03/04/2024", record["DURATIONONLYDATE"].GetValue<string>());
        }

        [Fact]
        public void RecurrenceSchemaShowsTheYearsOfAStartAndEndInDifferentYears()
        {
            var device = Fake<IDeviceInfoProvider>.Create();
            // en-US short dates are month first and unpadded: 12/1/2026 and 1/31/2027.
            device.Fake.Answers["get_FormatCulture"] = args => DeviceCulture.FromCultureInfo(new CultureInfo("en-US"));
            var clock = Fake<IDateTimeInfoProvider>.Create();
            clock.Fake.Answers["get_Now"] = args => new DateTime(2026, 6, 1, 9, 0, 0);
            var handler = new AppointmentRecurrenceSchemaFieldHandler(new DateFormatter(device.Instance, clock.Instance));
            var stored = new DataObject(ObjectTypeNames.Appointment);
            // Scheme 0 reads as the daily text; start and end fall in different years, so both
            // dates keep their year.
            stored.SetField("PERIODSCHEME", 0);
            stored.SetField("PERIODSTART", new DateTime(2026, 12, 1));
            stored.SetField("PERIODEND", new DateTime(2027, 1, 31));
            var field = new FieldDefinition("RECURRENCESCHEMA", FieldType.String) { Right = FieldRight.Full };

            var record = CreateEditingRecord(ObjectTypeNames.Appointment, stored, new[] { field }, handler);

            // The expected text fills RecurrenceSchemaWithStartAndEnd with the daily text, start
            // and end, in that order.
            Assert.Equal(string.Format(DorvaLin.Core.Base.Resource.Strings.Strings.RecurrenceSchemaWithStartAndEnd,
                DorvaLin.Core.Base.Resource.Strings.Strings.RecurrenceSchemaDaily, "12/1/2026", "1/31/2027"), record["RECURRENCESCHEMA"].GetValue<string>());
        }

        [Fact]
        public async Task OpportunityTotalLeavesOutAGroupOnceItIsMadeOptional()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "GWOPPORTUNITY", "GWOPPORTUNITYPOS" });
            definitions.ResolveByObjectTypeName("GWOPPORTUNITY").AddField(new FieldDefinition("OPPTOTALAMOUNT", FieldType.Decimal) { IsDatabaseField = true });
            // Positions get group flag, parent group id, total price and optional flag as database
            // fields.
            foreach (var (name, type) in new[] { ("ISGROUP", FieldType.Boolean), ("GROUPGUID", FieldType.Gguid), ("TOTALPRICE", FieldType.Decimal), ("OPTIONALPOSITION", FieldType.Boolean) })
            {
                definitions.ResolveByObjectTypeName("GWOPPORTUNITYPOS").AddField(new FieldDefinition(name, type) { IsDatabaseField = true });
            }
            definitions.TryGetObjectType("GWOPPORTUNITY", out ObjectType opportunityType);
            definitions.TryGetObjectType("GWOPPORTUNITYPOS", out ObjectType positionType);
            var factory = TestRecords.Factory(definitions);
            var stored = new DataObject((ObjectTypeName) "GWOPPORTUNITY");
            stored.SetField("GGUID", GUID.Generate());
            var opportunity = factory.CloneForEditing(factory.Create(stored, opportunityType));
            var groupGuid = GUID.Generate();
            // Any group created here takes the one groupGuid, so members point at it through
            // GROUPGUID; non-groups get a fresh GGUID.
            DataObject Position(decimal price, bool isGroup = false, GUID group = null)
            {
                var position = new DataObject((ObjectTypeName) "GWOPPORTUNITYPOS");
                position.SetField("GGUID", isGroup ? groupGuid : GUID.Generate());
                position.SetField("ISGROUP", isGroup);
                position.SetField("GROUPGUID", group);
                position.SetField("TOTALPRICE", price);
                return position;
            }
            var backend = Fake<LorleRix.Backend.IBackend>.Create();
            // Dependent positions: 10 standalone, a group priced 0, and 5 inside that group.
            backend.Fake.Answers["GetDependentDataObjects"] = args => Task.FromResult<IDataObjectList>(
                new DataObjectList(Position(10m), Position(0m, isGroup: true), Position(5m, group: groupGuid)));
            // CoreDependentObjects loads the opportunity's positions from the fake backend.
            var positions = new CoreDependentObjects(backend.Instance, factory, null, opportunity, positionType);
            var session = Fake<ISession>.Create();
            // Session settings come from a ServerSettings built with null.
            session.Fake.Answers["get_Settings"] = args => new ServerSettings(null);
            await new OpportunityPositionTreeGw(session.Instance, positions).InitializeAsync();
            // After InitializeAsync the total is 10 + 0 + 5 = 15.
            Assert.Equal(15m, opportunity["OPPTOTALAMOUNT"].GetValue<decimal>());

            // Sets OPTIONALPOSITION on the one group position; the total changes with it, without
            // another initialisation.
            positions.GetObjects().Single(position => position.IsGroup())["OPTIONALPOSITION"].SetValue(true);

            // The group and its member leave the sum: 15 - 5 = 10.
            Assert.Equal(10m, opportunity["OPPTOTALAMOUNT"].GetValue<decimal>());
        }

        [Fact]
        public void ResettingAPositionsProductAlsoClearsTheProductReferenceSentToTheRecalculation()
        {
            // The static product-specific names repository is set before the helper runs and stays
            // set for later tests.
            FieldNames.ProductSpecificNamesRepository = new GwProductSpecificNamesRepository();
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "GWOPPORTUNITY", "GWOPPORTUNITYPOS" });
            definitions.ResolveByObjectTypeName("GWOPPORTUNITYPOS").AddField(new FieldDefinition("PRODUCTGUID", FieldType.Gguid) { IsDatabaseField = true });
            definitions.TryGetObjectType("GWOPPORTUNITY", out ObjectType opportunityType);
            var factory = TestRecords.Factory(definitions);
            var opportunity = factory.CloneForEditing(factory.Create(new DataObject((ObjectTypeName) "GWOPPORTUNITY"), opportunityType));
            // Constructor arguments other than the record factory are null.
            var helper = new OpportunityPositionHelperGw(null, factory, null, null);
            var position = helper.CreateNewPosition(opportunity);
            position["PRODUCTGUID"].SetValue(GUID.Generate());

            // After ResetProductValues, copying the position into a fresh recalculation object
            // leaves PRODUCTGUID null.
            helper.ResetProductValues(position);

            var recalculation = helper.CreateRecalculationDataObject();
            helper.ApplyValuesToRecalculationDataObject(position, recalculation);
            Assert.Null(recalculation.GetField<string>("PRODUCTGUID"));
        }
    }
}

/*
 * Tests three view-model parts with Fake<T> proxies imported through the using static directive.
 * Only dependencies the tested path reaches get answers; the rest are passed as null. The smart
 * search test swaps the dispatcher and the delayed executor for synchronous versions, so typing
 * runs the search inside ValidateAndSet and its arguments can be inspected. The quantity tests
 * build the nested ValidatedQuantity with a German device culture. The online meeting tests put an
 * editable appointment into a context, apply that context to the widget and toggle its command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using LorleRix.DomainEntity;
using VelreRa.Util;
using Xunit;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The smart search table builds its query from the typed text through the smart searcher: a
    /// type prefix the searcher recognises switches the type filter, and the search then asks for
    /// the bare term restricted to that type; without a prefix all types are searched.
    /// </summary>
    public class DslViewModelSmartSearchTableTests
    {
        /// <summary>
        /// Holds the argument array of each ExecuteSearch call; a single ValidateAndSet is expected
        /// to add exactly one entry.
        /// </summary>
        private readonly List<object[]> _searches = new List<object[]>();
        private readonly SmartSearchTableViewModel _viewModel;

        public DslViewModelSmartSearchTableTests()
        {
            var dispatcher = Fake<IMainThreadDispatcher>.Create();
            // Runs the dispatched action inline on the calling thread.
            dispatcher.Fake.Answers["Invoke"] = args => { ((Action) args[0])(); return null; };

            // The delayed search runs at once, so the search the typing schedules is observable.
            var delayedExecutorFactory = Fake<IDelayedExecutorFactory>.Create();
            // Each delayed executor created runs its action as soon as ExecuteDelayed is called
            // and blocks until the returned task ends. Cancel does nothing, so no scheduled search
            // is ever dropped.
            delayedExecutorFactory.Fake.Answers["CreateDelayedExecutor"] = args =>
            {
                var action = (Func<CancellationToken, Task>) args[0];
                var executor = Fake<IDelayedExecutor>.Create();
                executor.Fake.Answers["ExecuteDelayed"] = _ => { action(CancellationToken.None).GetAwaiter().GetResult(); return null; };
                executor.Fake.Answers["Cancel"] = _ => null;
                return executor.Instance;
            };

            var device = Fake<IDeviceInfoProvider>.Create();
            device.Fake.Answers["get_NetworkConnectionAvailable"] = _ => true;
            var images = Fake<IImageProviders>.Create();
            images.Fake.Answers["GetIconImage"] = _ => null;
            var favorizing = Fake<IFavorizingHandler>.Create();
            // Subscribing to the favorite-changed event succeeds, but the handler is discarded, so
            // the event is never raised in these tests.
            favorizing.Fake.Answers["add_DataObjectFavoriteChanged"] = _ => null;

            // The searcher recognises "contact:" as the CONTACT type and answers every search with
            // no hits.
            var searcher = Fake<ISmartSearcher>.Create();
            searcher.Fake.Answers["get_SearchableObjectTypeNames"] = _ => new ObjectTypeName[] { "ADDRESS", "CONTACT" };
            // Mimics a Try method with two out parameters, where args[1] is the type and args[2]
            // is the term. For "Contact: smith" the prefix matches ignoring case, the type becomes
            // CONTACT, and the 8-character prefix is cut off, leaving " smith", which is trimmed
            // to "smith".
            searcher.Fake.Answers["TrySplitFilterFromSearchTerm"] = args =>
            {
                var input = (string) args[0];
                if (input.StartsWith("contact:", StringComparison.OrdinalIgnoreCase))
                {
                    args[1] = (ObjectTypeName) "CONTACT";
                    args[2] = input.Substring("contact:".Length).Trim();
                    return true;
                }
                // Without the prefix no type is reported and the trimmed input is the whole term.
                args[1] = null;
                args[2] = input.Trim();
                return false;
            };
            // Records the raw argument array. Because answers are matched by name, the array
            // length tells which ExecuteSearch overload the view model called.
            searcher.Fake.Answers["ExecuteSearch"] = args =>
            {
                _searches.Add(args);
                return Task.FromResult(new SmartSearchResult { NumHits = 0, NumPages = 1 });
            };

            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS", "CONTACT" });

            // Positional constructor; the null slots are dependencies that setting the search text
            // does not reach here.
            _viewModel = new SmartSearchTableViewModel(dispatcher.Instance, null, null, null, null, delayedExecutorFactory.Instance, null, null,
                device.Instance, images.Instance, favorizing.Instance, searcher.Instance, null, null, definitions, null);
        }

        [Fact]
        public void TypePrefixSwitchesTheFilterAndNarrowsTheQuery()
        {
            // An empty filter id is the starting filter, which searches all types.
            Assert.Equal(string.Empty, _viewModel.SelectedFilter.Id);

            var result = _viewModel.SearchText.ValidateAndSet("Contact: smith");

            // Modified, rather than the Accepted seen for plain text, goes with the typed prefix
            // having been taken into the filter.
            Assert.Equal(ValueValidationResult.Modified, result);
            Assert.Equal("smith", _viewModel.SearchTerm);
            Assert.Equal("CONTACT", _viewModel.SelectedFilter.Id);
            var search = Assert.Single(_searches);
            // Five arguments means the overload that takes a type restriction; only the first four
            // are checked.
            Assert.Equal(5, search.Length);
            Assert.Equal("smith", search[0]);
            Assert.Equal(1, search[1]);
            Assert.Equal(50, search[2]);
            // The type list holds only the type taken from the prefix, not both searchable types.
            Assert.Equal(new ObjectTypeName[] { "CONTACT" }, ((IEnumerable<ObjectTypeName>) search[3]).ToArray());
        }

        [Fact]
        public void TextWithoutPrefixSearchesAllTypes()
        {
            var result = _viewModel.SearchText.ValidateAndSet("smith");

            Assert.Equal(ValueValidationResult.Accepted, result);
            Assert.Equal(string.Empty, _viewModel.SelectedFilter.Id);
            var search = Assert.Single(_searches);
            // The four-argument overload is used, and no type list is passed.
            Assert.Equal(4, search.Length);
            Assert.Equal("smith", search[0]);
        }
    }

    /// <summary>
    /// The quantity typed into a product catalog row (German device culture, quantity scale 2):
    /// '.' and ',' both count as the decimal separator, negative values and more decimals than the
    /// scale are rejected, and an empty entry counts as 0 but stays blank.
    /// </summary>
    public class DslViewModelProductCatalogQuantityTests
    {
        /// <summary>
        /// In de-DE ',' is the decimal separator and '.' is the group separator. The tests show
        /// that '.' is still read as a decimal point.
        /// </summary>
        private sealed class GermanCulture : IDeviceCulture
        {
            private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("de-DE");

            public string LanguageCode => "de";
            public DateTimeFormatInfo DateTimeFormat => Culture.DateTimeFormat;
            public NumberFormatInfo NumberFormat => Culture.NumberFormat;
            public object GetFormat(Type formatType) => Culture.GetFormat(formatType);
        }

        private static ProductCatalogListItemViewModel.ValidatedQuantity CreateQuantity()
        {
            var device = Fake<IDeviceInfoProvider>.Create();
            var culture = new GermanCulture();
            device.Fake.Answers["get_FormatCulture"] = _ => culture;
            return new ProductCatalogListItemViewModel.ValidatedQuantity(device.Instance, 2);
        }

        [Theory]
        [InlineData("1.5", 1.5)]
        [InlineData("2,25", 2.25)]
        [InlineData("3", 3)]
        public void ValidQuantitiesAreTaken(string typed, double expected)
        {
            var quantity = CreateQuantity();

            Assert.Equal(ValueValidationResult.Accepted, quantity.ValidateAndSet(typed));
            // The InlineData values are doubles because attributes cannot hold decimals; all three
            // convert to decimal exactly.
            Assert.Equal((decimal) expected, quantity.Value);
        }

        [Theory]
        [InlineData("-1")]
        [InlineData("1,255")]
        [InlineData("abc")]
        public void InvalidQuantitiesAreRejectedAndTheValueKept(string typed)
        {
            var quantity = CreateQuantity();

            Assert.Equal(ValueValidationResult.Rejected, quantity.ValidateAndSet(typed));
            // A new quantity starts at 1, and a rejected entry leaves that value unchanged.
            Assert.Equal(1M, quantity.Value);
        }

        [Fact]
        public void EmptyEntryCountsAsZeroButStaysBlank()
        {
            var quantity = CreateQuantity();

            Assert.Equal(ValueValidationResult.Accepted, quantity.ValidateAndSet(string.Empty));
            Assert.Equal(0M, quantity.Value);
            // The value is 0, but the input text is given back empty rather than as "0".
            Assert.Equal(string.Empty, quantity.ToInputValue());
        }
    }

    /// <summary>
    /// The online meeting switch of an appointment in edit mode (Teams integration on): a record that
    /// was never synced can be switched to an online meeting (sync state -30) and back to its
    /// original state; a record in Exchange sync is neither shown nor changed.
    /// </summary>
    public class DslViewModelOnlineMeetingTests
    {
        /// <summary>
        /// An appointment opened for editing (CoreDataObjectFactory) as the primary record of the
        /// widget's context; returns the widget and the record it edits.
        /// </summary>
        private static async Task<(OnlineMeetingViewModel Widget, ICoreDataObject Record)> CreateEditingWidgetAsync(int? syncState)
        {
            // Each call builds its own repository, so the two tests share no definitions.
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Appointment });
            var definition = definitions.ResolveByObjectTypeName(ObjectTypeNames.Appointment);
            definition.AddField(new FieldDefinition(FieldNames.Appointment.SyncState, FieldType.Integer) { Right = FieldRight.Full, IsDatabaseField = true });
            definition.AddField(new FieldDefinition(FieldNames.Appointment.OnlineMeetingUrl, FieldType.String) { Right = FieldRight.Full, IsDatabaseField = true });
            definitions.TryGetObjectType(ObjectTypeNames.Appointment, out ObjectType objectType);

            var stored = new DataObject(ObjectTypeNames.Appointment);
            // Passing null leaves the sync state field unset on the stored row.
            if (syncState.HasValue)
            {
                stored.SetField(FieldNames.Appointment.SyncState, syncState.Value);
            }
            var factory = TestRecords.Factory(definitions);
            var item = new DataObjectContextItem(null, factory);
            // The context item holds an editable clone of the created record. The tests check
            // item.DataObject, which is that clone, and not the stored row.
            item.InitializeFromDataObject(factory.CloneForEditing(factory.Create(stored, objectType)));
            var context = Fake<IContext>.Create();
            // Hands the item out through TryGetPrimary's out parameter by assigning args[0].
            context.Fake.Answers["TryGetPrimary"] = args => { args[0] = item; return true; };

            // Teams integration is switched on in the settings that the session returns.
            var settings = new ServerSettings(null) { Appointment = new AppointmentSettingsObject { UseTeamsIntegration = true } };
            var session = Fake<ISession>.Create();
            session.Fake.Answers["get_Settings"] = _ => settings;

            // Edit mode is set before Initialize and ApplyContext run.
            var widget = new OnlineMeetingViewModel(session.Instance, null) { Mode = FormState.Edit };
            widget.Initialize(new OnlineMeetingFieldWidgetDefinition(), null);
            await widget.ApplyContext(context.Instance);
            return (widget, item.DataObject);
        }

        [Fact]
        public async Task NeverSyncedAppointmentSwitchesToOnlineMeetingAndBack()
        {
            var (widget, appointment) = await CreateEditingWidgetAsync(0);

            Assert.True(widget.Visibility);
            Assert.False(widget.IsOnlineMeeting);

            widget.ToggleOnlineMeetingCommand.Execute(null);
            Assert.True(widget.IsOnlineMeeting);
            // Switching on writes -30 into the sync state of the edited record.
            Assert.Equal(-30, appointment[FieldNames.Appointment.SyncState].GetValue<int?>());

            widget.ToggleOnlineMeetingCommand.Execute(null);
            Assert.False(widget.IsOnlineMeeting);
            // Switching back restores the 0 the record started with.
            Assert.Equal(0, appointment[FieldNames.Appointment.SyncState].GetValue<int?>());
        }

        [Fact]
        public async Task ExchangeSyncedAppointmentIsNeitherShownNorChanged()
        {
            var (widget, appointment) = await CreateEditingWidgetAsync(SyncStateConstants.ExchangeSyncConvertedAndReadyToSync);

            Assert.False(widget.Visibility);
            widget.ToggleOnlineMeetingCommand.Execute(null);
            // The sync state still equals the value the record was created with, so the command
            // changed nothing.
            Assert.Equal(1, appointment[FieldNames.Appointment.SyncState].GetValue<int?>());
        }
    }
}

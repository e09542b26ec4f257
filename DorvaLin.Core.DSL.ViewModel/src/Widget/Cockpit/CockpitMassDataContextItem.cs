/*
 * Loads the objects of one object type for a cockpit section over a one-day window and exposes
 * them as mass data. Initialize looks up the type definition, which then feeds the summary and the
 * column configuration. LoadMassDataAsync and RefreshAsync each abort any running load and then
 * fetch from DisplayedDate to one day later through the owning section. The section's main type
 * name, compared with this type's name, decides between its main and secondary query. The result
 * replaces the current mass data and sets an empty-section or not-saved message; DataLimit and
 * DisplayedDate are read at load time, so changes take effect on the next load.
 */
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using static DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public sealed class CockpitMassDataContextItem : MassDataContextItem, IMassDataContextItemWithDataLimit, ICockpitMassDataContextItem
    {
        private static readonly ILogger s_Logger = LogManager.Get<CockpitMassDataContextItem>();

        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;

        private readonly CockpitSectionViewModel _section;

        /// <summary>
        /// Set only when the repository finds a definition in Initialize and left null otherwise,
        /// so the column code below treats it as optional.
        /// </summary>
        private IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// Passed unchanged to the section's load call on every load.
        /// </summary>
        public int DataLimit { get; set; }
        /// <summary>
        /// Start of the loaded interval; the end is one day later, so a value of midnight on some
        /// day loads up to midnight of the next day.
        /// </summary>
        public DateTime DisplayedDate { get; set; }

        public ObjectType ObjectType { get; }

        public string Name { get; }

        public CockpitMassDataContextItem(CockpitSectionViewModel section, ObjectType objectType, string name,
                                          IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                          IFieldResolverService fieldResolverService)
            : base(progressTracker: null)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _section = section;
            ObjectType = objectType;
            Name = name;
        }

        protected override void Initialize()
        {
            base.Initialize();

            var massDataContextItemDefinition = Definition as MassDataContextItemDefinition;
            // With a known type, the summary is built from the type definition plus the item
            // definition's summary; otherwise only the item definition's summary is used, which is
            // null when Definition is not a MassDataContextItemDefinition.
            if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out var objectTypeDefinition))
            {
                _objectTypeDefinition = objectTypeDefinition;
                SummaryConfiguration = Framework.Data.Summaries.SummaryConfiguration.CreateWithOverride(_objectTypeDefinition, massDataContextItemDefinition?.Summary);
            }
            else
            {
                SummaryConfiguration = Framework.Data.Summaries.SummaryConfiguration.CreateHardcoded(massDataContextItemDefinition?.Summary);
            }
        }

        protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
        {
            // With no type definition, null default columns are handed to the base helper.
            return Task.FromResult(CreateColumnConfigurations(_objectTypeDefinition?.DefaultViewDisplayColumns));
        }

        protected override ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, int? width = null)
        {
            var fieldDefinition = GetFieldDefinition(_objectTypeDefinition, fieldName);
            // Hidden fields yield no column (null), while fields without any definition still get
            // one.
            if (fieldDefinition != null && fieldDefinition.Hidden)
            {
                return null;
            }

            // The header falls back to the raw field name when there is no definition or its
            // display name is empty, and the database-field flag defaults to false when unknown.
            return new ColumnConfiguration(string.IsNullOrEmpty(fieldDefinition?.DisplayName) ? fieldName : fieldDefinition.DisplayName, fieldName, fieldDefinition?.IsDatabaseField
                 ?? false, width);
        }

        protected override async Task LoadMassDataAsync()
        {
            // Cancels any load still running, so two loads never race to replace the mass data.
            AbortLoading();
            try
            {
                await LoadData();
            }
            catch (Exception e) when (e is TaskCanceledException || e is NoConnectionException)
            {
                // Cancellation and lost connection only log a warning and leave mass data and
                // message as they were; other exceptions propagate.
                s_Logger.Warn("CockpitMassdataLoading was canceled", e);
            }
        }

        private async Task LoadData()
        {
            try
            {
                var dataObjectList = await LoadDataFromServer();
                // The data must be replaced before the message is chosen, because IsEmpty reads
                // MassData.
                ReplaceMassData(_coreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType));
                Message = IsEmpty() ? new MassDataMessage(MassDataMessageType.Plain, CockpitTheSectionIsEmpty) : MassDataMessage.None;
            }
            catch (AnswerNotDefinedException)
            {
                // The previous mass data stays in place; only the message changes.
                Message = new MassDataMessage(MassDataMessageType.Plain, CockpitDataForTheSectionIsNotSaved);
            }
        }

        private async Task<IDataObjectList> LoadDataFromServer()
        {
            var requiredFields = ResolveFieldsToLoad(_fieldResolverService, ObjectType).ToList();

            var dataOfTheDay = DisplayedDate;
            var dataOfTheDayEnd = DisplayedDate.AddDays(1);

            // Equal names use the section's main query; any other type uses the secondary query,
            // keyed by this type's name.
            return _section.MainObjectTypeName.Equals(ObjectType.Name)
                 ? await LoadMainTypeData(dataOfTheDay, dataOfTheDayEnd, requiredFields)
                 : await LoadSecondaryTypeData(dataOfTheDay, dataOfTheDayEnd, requiredFields);
        }

        private async Task<IDataObjectList> LoadSecondaryTypeData(DateTime intervalStartTime, DateTime intervalEndTime, List<FieldName> requiredFields)
        {
            return await _section.LoadSecondaryData(ObjectType.Name, intervalStartTime, intervalEndTime, DataLimit, requiredFields, _backend);
        }

        private async Task<IDataObjectList> LoadMainTypeData(DateTime intervalStartTime, DateTime intervalEndTime, List<FieldName> requiredFields)
        {
            return await _section.LoadMainData(intervalStartTime, intervalEndTime, DataLimit, requiredFields, _backend);
        }

        /// <summary>
        /// Null mass data counts as empty, as does a list with no objects.
        /// </summary>
        private bool IsEmpty() => MassData == null || !MassData.Objects.Any();

        /// <summary>
        /// Unlike LoadMassDataAsync, this does not catch cancellation or connection exceptions, so
        /// they reach the caller.
        /// </summary>
        public async Task RefreshAsync()
        {
            AbortLoading();
            await LoadData();
        }

        /// <summary>
        /// Explicit interface implementation that exposes the base Initialize taking a definition
        /// through ICockpitMassDataContextItem.
        /// </summary>
        void ICockpitMassDataContextItem.Initialize(ContextItemDefinition contextItemDefinition)
        {
            base.Initialize(contextItemDefinition);
        }
    }
}

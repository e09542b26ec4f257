/*
 * Loads the favorite data objects of a single object type from the local backend, filtered by the
 * current query, and turns them into mass data for display. Initialize must run first, because it
 * reads ObjectType from the item definition, chooses the summary configuration and obtains an
 * update tracker token for that type. LoadInitialAsync then builds the query from the type
 * definition, which may be null. LoadMassDataAsync then uses both ObjectType and Query. A
 * cancelled or failed backend call is logged, and no mass data is replaced.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class FavoriteMassDataContextItem : MassDataContextItem, IMassDataContextItemWithQuery
    {
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ILocalBackend _localBackend;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Stays null when the repository has no definition for ObjectType, and is passed on as
        /// null to InitializeQueryAsync.
        /// </summary>
        private IObjectTypeDefinition _objectTypeDefinition;
        private static readonly ILogger Logger = LogManager.Get<FavoriteMassDataContextItem>();

        public ObjectType ObjectType { get; private set; }

        public Query Query
        {
            get { return GetQuery(); }
            set { UpdateQuery(value); }
        }

        public FavoriteMassDataContextItem(ICoreDataObjectFactory coreDataObjectFactory,
                                           ILocalBackend localBackend,
                                           IDataObjectRepository dataObjectRepository,
                                           IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                           IProgressTracker progressTracker = null)
            : base(progressTracker)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _localBackend = localBackend;
            _dataObjectRepository = dataObjectRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Only this definition type supplies ObjectType, the summary and the tracker token.
            // For any other definition, only the caption below is set.
            var definition = Definition as DataObjectMassDataContextItemDefinition;
            if (definition != null)
            {
                ObjectType = definition.ObjectType;
                if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out _objectTypeDefinition))
                {
                    // The null is set explicitly, so later query initialization sees no definition
                    // whatever the failed lookup wrote to the out parameter.
                    _objectTypeDefinition = null;
                    // Without a type definition, the summary comes only from the item definition.
                    SummaryConfiguration =
                        Framework.Data.Summaries.SummaryConfiguration.CreateHardcoded(definition.Summary);
                }
                else
                {
                    // The type definition's summary is the base, and the item definition's summary
                    // overrides it.
                    SummaryConfiguration = Framework.Data.Summaries.SummaryConfiguration.CreateWithOverride(
                        _objectTypeDefinition,
                        definition.Summary);
                }
                ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(ObjectType.Name);
            }

            // The caption is set whether or not the definition matched.
            Caption = Strings.FavoritesViewText;
        }

        protected override async Task LoadInitialAsync()
        {
            await base.LoadInitialAsync();
            // This runs after the base load and passes the type definition found in Initialize, or
            // null.
            await InitializeQueryAsync(_objectTypeDefinition);
        }

        protected override async Task LoadMassDataAsync()
        {
            try
            {
                var dataObjectList = await _localBackend.GetFavoriteDataObjects(ObjectType.Name, Query);
                ReplaceMassData(_coreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType));
            }
            catch (Exception e) when (e is TaskCanceledException || e is BackendException)
            {
                // Only cancellation and backend errors are caught here; any other exception
                // propagates. In both caught cases ReplaceMassData is skipped.
                Logger.Error("Error loading favorite data objects.", e);
            }
        }
    }
}

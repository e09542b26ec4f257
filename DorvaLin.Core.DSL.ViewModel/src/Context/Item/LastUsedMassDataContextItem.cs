/*
 * Loads the most recently used data objects of one object type through the backend, limited to
 * DataLimit and filtered by Query, and shows them in columns taken from the type definition.
 * Initialize always sets the caption. Only when a type definition exists does it also set the
 * summary and an open tracker token. Each call to LoadMassDataAsync first calls AbortLoading,
 * which cancels the previous load's token and swaps in a new source under a lock, so an older
 * backend call that honors its token ends in the swallowed cancellation case. A
 * QueryProcessingException resets the item instead of replacing data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class LastUsedMassDataContextItem : MassDataContextItem, IMassDataContextItemWithQuery, IMassDataContextItemWithDataLimit
    {
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// Guards the cancel-and-replace of _loadCancellationTokenSource, so concurrent
        /// AbortLoading calls do not interleave.
        /// </summary>
        private readonly object _loadLock = new object();
        /// <summary>
        /// This is null until the first AbortLoading call, which LoadMassDataAsync makes before
        /// reading Token.
        /// </summary>
        private CancellationTokenSource _loadCancellationTokenSource;

        private IObjectTypeDefinition _objectTypeDefinition;

        /// <summary>
        /// The value is read from the definition on every access. The cast throws
        /// InvalidCastException if Definition is of another type.
        /// </summary>
        public virtual ObjectType ObjectType => ((LastUsedMassDataContextItemDefinition)Definition).ObjectType;

        /// <summary>
        /// The value is passed to the backend unchanged; nothing here checks its range.
        /// </summary>
        public int DataLimit { get; set; }

        public Query Query
        {
            get { return GetQuery(); }
            set { UpdateQuery(value); }
        }

        public LastUsedMassDataContextItem(IBackend backend,
                                           ICoreDataObjectFactory coreDataObjectFactory,
                                           IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                           IFieldResolverService fieldResolverService,
                                           IDataObjectRepository dataObjectRepository)
            : base(null)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _dataObjectRepository = dataObjectRepository;
        }

        protected override void Initialize()
        {
            base.Initialize();

            var definition = Definition as LastUsedMassDataContextItemDefinition;
            // A null definition or an empty title falls back to the resource caption.
            if (!string.IsNullOrEmpty(definition?.Title))
            {
                Caption = definition.Title;
            }
            else
            {
                Caption = DorvaLin.Core.Base.Resource.Strings.Strings.LastUsedCaption;
            }

            IObjectTypeDefinition objectTypeDefinition;
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectType, out objectTypeDefinition))
            {
                // Returning early leaves _objectTypeDefinition null and skips the summary and
                // tracker setup. Columns and query initialization then get no definition.
                return;
            }

            _objectTypeDefinition = objectTypeDefinition;

            SummaryConfiguration =
                Framework.Data.Summaries.SummaryConfiguration.CreateWithOverride(objectTypeDefinition, definition?.Summary);
            // The token is the open tracker token for this type name, obtained from the
            // repository's object type tracker.
            ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetOpenTrackerToken(ObjectType.Name);
        }

        protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
        {
            return Task.FromResult(CreateColumnConfigurations(_objectTypeDefinition?.DefaultViewDisplayColumns));
        }

        protected override ColumnConfiguration CreateColumnConfiguration(FieldName fieldName, int? width = null)
        {
            // The field definition is null when there is no type definition or when the field is
            // not in it.
            var fieldDefinition = GetFieldDefinition(_objectTypeDefinition, fieldName);
            if (fieldDefinition != null && fieldDefinition.Hidden)
            {
                // Hidden fields produce no column.
                return null;
            }

            // The caption falls back to the raw field name. For example, a field named Name with
            // an empty DisplayName gives a column titled Name. Without a field definition, the
            // database-field flag is false.
            return new ColumnConfiguration(string.IsNullOrEmpty(fieldDefinition?.DisplayName) ? fieldName : fieldDefinition.DisplayName,
                fieldName,
                fieldDefinition?.IsDatabaseField ?? false,
                width);
        }

        protected override async Task LoadInitialAsync()
        {
            await base.LoadInitialAsync();
            await InitializeQueryAsync(_objectTypeDefinition);
        }

        protected override async Task LoadMassDataAsync()
        {
            // This must run before the token is read below, so this load gets a fresh, uncancelled
            // token.
            AbortLoading();

            try
            {
                // Fields are resolved again on every load, so changes in resolution between loads
                // are picked up.
                var fieldsToLoad = ResolveFieldsToLoad(_fieldResolverService, ObjectType);

                var dataObjectList = await _backend.GetRecentlyUsedDataObjectList(ObjectType.Name,
                    fieldsToLoad,
                    Query,
                    DataLimit,
                    _loadCancellationTokenSource.Token);

                ReplaceMassData(_coreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType));
            }
            catch (Exception e) when (e is TaskCanceledException || e is BackendException) { }
            catch (QueryProcessingException)
            {
                // A query that cannot be processed resets the item. Cancellation and backend
                // errors above are ignored silently and leave the current data in place.
                Reset();
            }
        }

        public override void AbortLoading()
        {
            lock (_loadLock)
            {
                _loadCancellationTokenSource?.Cancel();
                // The cancelled source is replaced so the next load starts with a live token.
                _loadCancellationTokenSource = new CancellationTokenSource();
            }
        }
    }
}

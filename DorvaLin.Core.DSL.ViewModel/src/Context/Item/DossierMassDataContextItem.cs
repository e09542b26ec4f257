/*
 * Lists, page by page, the dossier entries linked to one source data object, and lets the user
 * switch dossier scope, filter by object type, search and reorder. The source reference comes from
 * InitializeDataObjectSource, or in LoadInitialAsync from the primary context item.
 * LoadInitialAsync then builds the type filter from the session's dossier settings, works out the
 * available dossier types and turns them into sections. LoadPagedMassDataAsync asks the backend
 * for one page, either a regular dossier or a collection dossier for an address's organisation,
 * passing the type names, search term, custom ordering and the token from
 * _loadCancellationTokenSource. It then resolves target fields and attaches the virtual summary
 * field handlers to each object. A type filter set before LoadInitialAsync is held in
 * _pendingFilteredObjectTypes and applied once the dossier object types are known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    /// <summary>
    /// Requires the primary context item only while it has no source reference of its own, and
    /// follows that item's DataObjectReplaced event between LoadInitialAsync and OnUnload.
    /// </summary>
    public class DossierMassDataContextItem : GenericPageableMassDataContextItemBase, IDossierMassDataContextItem, IContextItemWithDependency
    {
        private readonly IBackend                    _backend;
        private readonly ICoreDataObjectFactory      _coreDataObjectFactory;
        private readonly IDataObjectRepository       _dataObjectRepository;
        private readonly IDateFormatter              _dateFormatter;
        private readonly ICrossDispatcher            _crossDispatcher;
        private readonly ISession                    _session;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFeatureSet                _featureSet;
        private readonly IServerFeatureSet           _serverFeatureSet;
        private readonly IApplicationStates          _applicationStates;
        /// <summary>
        /// Guards AbortLoading, so that cancelling the old token source and creating the new one
        /// happen together when two calls overlap.
        /// </summary>
        private readonly object                      _loadLock;

        /// <summary>
        /// Created only by AbortLoading, which each page load calls before it reaches the backend,
        /// so starting a new load cancels the request of the one before it.
        /// </summary>
        private CancellationTokenSource                _loadCancellationTokenSource;
        private CoreDataObjectReference                _sourceCoreDataObjectReference;
        /// <summary>
        /// Stays false until the first InitializeDataObjectSource call, so setting the first source
        /// does not start a reload but every later replacement does.
        /// </summary>
        private bool                                   _initialSourceSet;
        /// <summary>
        /// Built once in the constructor and attached to every loaded object by SetupFieldHandlers,
        /// in caption, description, icon order.
        /// </summary>
        private readonly IVirtualFieldHandler[]        _summaryFieldHandlers;
        private IContextItemWithDataObject?            _sourceContextItem;
        /// <summary>
        /// Null until InitializeDossierTypesAsync runs in LoadInitialAsync, and InitializeSections
        /// relies on it being filled by then.
        /// </summary>
        private DossierType[]?                         _availableDossierTypes;
        private DossierType                            _dossierType;
        /// <summary>
        /// Null before InitializeObjectTypeFilter has run, or after it threw, and in that state
        /// SetObjectTypeFilter only stores its input in _pendingFilteredObjectTypes.
        /// </summary>
        private ObjectType[]?                          _dossierObjectTypes;
        private ObjectType[]?                          _pendingFilteredObjectTypes;
        /// <summary>
        /// Filled only when the definition names VisibleTypes, and GetBackendMassData uses it as
        /// the type list when no user filter applies.
        /// </summary>
        private ObjectType[]?                          _restrictedTypes;
        /// <summary>
        /// Holds the raw term, and the SearchTerm getter turns an empty value into null.
        /// </summary>
        private string                                 _searchTerm;
        /// <summary>
        /// Null means the backend's default order is used, and Ordering then reports an empty list.
        /// </summary>
        private IReadOnlyList<IQueryOrdering>?         _customOrdering;

        #region [Type decorator]

        public ObjectType? ObjectType
        {
            get { return _sourceCoreDataObjectReference?.ObjectType; }
        }

        public ObjectTypeName? ObjectTypeName
        {
            get { return ObjectType?.Name; }
        }

        public GUID? SourceGguid
        {
            get { return _sourceCoreDataObjectReference?.Gguid; }
        }

        public bool SourceValid => _sourceCoreDataObjectReference != null;

        public event EventHandler? SourceReplaced;

        /// <summary>
        /// Once a source reference exists no dependency is needed; otherwise the primary item is
        /// requested, and LoadInitialAsync takes its reference.
        /// </summary>
        public ContextItemReferences RequiredContextItemDependencies => _sourceCoreDataObjectReference != null ? ContextItemReferences.None : ContextItemReferences.Single(ContextItemReference.Primary);

        /// <summary>
        /// Worked out from DossierType on every read, so the columns, ordering availability and
        /// which backend call is used all follow a type change right away.
        /// </summary>
        public bool IsCollectionDossier => GetIsCollectionDossier();

        #endregion

        #region Lifecycle

        public DossierMassDataContextItem(IBackend backend,
                                          ICoreDataObjectFactory coreDataObjectFactory,
                                          IDataObjectRepository dataObjectRepository,
                                          IDateFormatter dateFormatter,
                                          ICrossDispatcher crossDispatcher,
                                          ISession session,
                                          IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                          IServerFeatureSet serverFeatureSet,
                                          IFeatureSet featureSet,
                                          IApplicationStates applicationStates,
                                          IProgressTracker? progressTracker = null) : base(progressTracker)
        {
            _backend                     = backend;
            _coreDataObjectFactory       = coreDataObjectFactory;
            _dataObjectRepository        = dataObjectRepository;
            _dateFormatter               = dateFormatter;
            _crossDispatcher             = crossDispatcher;
            _session                     = session;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet            = serverFeatureSet;
            _featureSet                  = featureSet;
            _applicationStates           = applicationStates;
            _searchTerm                  = string.Empty;
            _loadLock                    = new object();

            Caption = Strings.DossierCaption;

            var captionFieldHandler = new DossierCaptionFieldHandler();
            var descriptionFieldHandler = new DossierDescriptionFieldHandler(dateFormatter, session, objectTypeDefinitionRepository);
            var iconFieldHandler = new DossierIconFieldHandler();

            // These three handlers supply the virtual fields whose names SummaryConfiguration
            // lists just below, so summaries use the values they produce once SetupFieldHandlers
            // has attached them to an object.
            _summaryFieldHandlers = new IVirtualFieldHandler[]
            {
                captionFieldHandler,
                descriptionFieldHandler,
                iconFieldHandler,
            };

            SummaryConfiguration = SummaryConfiguration.CreateHardcoded(captionFieldHandler.FieldName,
                                                                        descriptionFieldHandler.FieldName,
                                                                        iconFieldHandler.FieldName);

            PageSize = 50;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Tracks updates for every object type, not one, because a dossier can hold entries of
            // any type.
            ChangeTrackerToken = _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerTokenForAllObjectTypes();
        }

        protected override Task<IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
        {
            return Task.FromResult<IReadOnlyCollection<ColumnConfiguration>>(CreateDossierColumns().ToArray());
        }

        /// <summary>
        /// Columns come in a fixed order, and the category column is added only for a
        /// non-collection dossier when the server supports it. For example, a regular dossier on
        /// such a server gets sort date, keyword, category and plus info, while a collection
        /// dossier gets only sort date, keyword and plus info.
        /// </summary>
        private IEnumerable<ColumnConfiguration> CreateDossierColumns()
        {
            yield return CreateColumnConfiguration(Strings.FieldTitleDossierSortDate, FieldNames.Dossier.SortDate);
            yield return CreateColumnConfiguration(Strings.FieldTitleDossierKeyword, FieldNames.Dossier.Keyword);

            if (!IsCollectionDossier && _serverFeatureSet.DossierCategoryField.IsAvailable)
            {
                yield return CreateColumnConfiguration(Strings.FieldTitleDossierCategory, FieldNames.Dossier.Category);
            }

            yield return CreateColumnConfiguration(Strings.FieldTitleDossierPlusInfo, FieldNames.Dossier.PlusInfo);
        }

        private ColumnConfiguration CreateColumnConfiguration(string caption, FieldName fieldName)
        {
            return new ColumnConfiguration(caption, fieldName, isDatabaseField: true);
        }

        /// <summary>
        /// If the primary item is missing or does not carry a data object, _sourceContextItem stays
        /// null and the source must come from InitializeDataObjectSource.
        /// </summary>
        public void InitializeDependencies(IContextItemDependencies dependencies)
        {
            if (dependencies.TryGet<IContextItemWithDataObject>(ContextItemReference.Primary, out var sourceContextItem))
            {
                _sourceContextItem = sourceContextItem;
            }
        }

        /// <summary>
        /// SourceReplaced is raised before any reset or reload. A reference with no GUID, or a null
        /// reference, clears the data through Reset. A reference with a GUID starts a background
        /// reload, except on the very first call, which is left to the normal initial load.
        /// </summary>
        public void InitializeDataObjectSource(CoreDataObjectReference coreDataObjectReference)
        {
            _sourceCoreDataObjectReference = coreDataObjectReference;

            SourceReplaced?.Invoke(this, EventArgs.Empty);

            if (SourceGguid == null)
            {
                Reset();
            }
            else if (_initialSourceSet)
            {
                ReloadAsync().Forget();
            }

            _initialSourceSet = true;
        }

        /// <summary>
        /// Called at the end of LoadInitialAsync; it does nothing when the source item cannot
        /// replace its data object.
        /// </summary>
        private void AttachToSourceReplacedEvent()
        {
            if (_sourceContextItem is IContextItemWithReplaceableDataObject replaceableContextItem)
            {
                replaceableContextItem.DataObjectReplaced += OnSourceDataObjectReplaced;
            }
        }

        private void DetachFromSourceReplacedEvent()
        {
            if (_sourceContextItem is IContextItemWithReplaceableDataObject replaceableContextItem)
            {
                replaceableContextItem.DataObjectReplaced -= OnSourceDataObjectReplaced;
            }
        }

        /// <summary>
        /// When this handler runs, InitializeDataObjectSource has already been called at least
        /// once, so a new source with a GUID always starts a reload here before
        /// NotifyChangeDetected is called.
        /// </summary>
        private void OnSourceDataObjectReplaced(IContextItemWithDataObject contextItem, DataObjectReplacedEventArgs eventArgs)
        {
            InitializeDataObjectSource(contextItem.CoreDataObjectReference);
            NotifyChangeDetected();
        }

        /// <summary>
        /// The source must be in place first, because ObjectTypeName, SourceGguid and the dossier
        /// type decision all read it. InitializeDossierTypesAsync must finish before
        /// InitializeSections, which expects _availableDossierTypes to be filled, and the event is
        /// attached last.
        /// </summary>
        protected override async Task LoadInitialAsync()
        {
            if (_sourceCoreDataObjectReference == null && _sourceContextItem != null)
            {
                InitializeDataObjectSource(_sourceContextItem.CoreDataObjectReference);
            }

            await base.LoadInitialAsync();

            InitializeObjectTypeFilter();

            await InitializeDossierTypesAsync();
            InitializeSections(_availableDossierTypes!, DossierType);

            AttachToSourceReplacedEvent();
        }

        #endregion

        #region Loading of dossier data

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // Without a type name or a source GUID nothing is requested, and the current Message
            // and data are left unchanged.
            if (string.IsNullOrEmpty((string?)ObjectTypeName) || string.IsNullOrEmpty((string?)SourceGguid))
            {
                return;
            }

            // Cancels any backend request still running and creates the fresh token that this load
            // passes on.
            AbortLoading();
            Message = MassDataMessage.None;

            try
            {
                // A valid filter that selects no types yields an empty list without asking the
                // backend. This is how "filter set but nothing selected" differs from "no filter".
                if (ObjectTypeFilterValid && !FilteredObjectTypes!.Any())
                {
                    ReplaceMassData(_coreDataObjectFactory.CreateCoreMassData(new DataObjectList(Array.Empty<IDataObject>())));
                }
                else
                {
                    var dossierObjectList = await GetBackendMassData(pageIndex, entriesPerPage);

                    // Target fields are resolved against the source GUID on the raw list, before
                    // it is wrapped as core mass data.
                    ResolveTargetFieldsForDossierMassdata(dossierObjectList, SourceGguid!);

                    var coreMassData = _coreDataObjectFactory.CreateCoreMassData(dossierObjectList);

                    foreach (var coreDataObject in coreMassData.Objects)
                    {
                        SetupFieldHandlers(coreDataObject);
                    }

                    UpdatePagedMassData(pageIndex, coreMassData);
                }

                Message = this.GetSearchMessage();
            }
            catch (NoConnectionException)
            {
                if (!string.IsNullOrEmpty(SearchTerm))
                {
                    Message = MassDataMessage.OfflineNotSupported;
                }
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (TaskCanceledException)
            {
                Message = MassDataMessage.None;
            }
            catch (BackendException)
            {
                Message = MassDataMessage.None;
            }
        }

        private void SetupFieldHandlers(ICoreDataObject coreDataObject)
        {
            foreach (var virtualFieldHandler in _summaryFieldHandlers)
            {
                coreDataObject.SetCustomFieldHandler(virtualFieldHandler.FieldName, FieldType.String, virtualFieldHandler);
            }
        }

        /// <summary>
        /// The type list is chosen in this order: the user's filter when
        /// ShouldFilterByObjectTypeNames allows it, then the definition's restricted types, and
        /// otherwise null, which places no type limit on the request. For example, a collection
        /// dossier on a server without type filtering for collection dossiers, and with restricted
        /// types [A], requests [A].
        /// </summary>
        private async Task<DataObjectList> GetBackendMassData(int pageIndex, int entriesPerPage)
        {
            IEnumerable<ObjectTypeName>? requestedObjectTypeNames = null;

            if (ShouldFilterByObjectTypeNames())
            {
                // In this case, we want to load all dossier data using the filtered object types as reference
                requestedObjectTypeNames = FilteredObjectTypes?.Select(objectType => objectType.Name);
            }
            else if (_restrictedTypes != null)
            {
                // There are no filters ... use restricted object types if there are any
                requestedObjectTypeNames = _restrictedTypes.Select(objectType => objectType.Name);
            }

            var massData = await GetDossierMassDataWithTypes(pageIndex, entriesPerPage, requestedObjectTypeNames);

            return massData;
        }

        private bool ShouldFilterByObjectTypeNames()
        {
            // A valid filter is always applied to a regular dossier, but to a collection dossier
            // only when the server reports CollectionDossierSupportsTypeFiltering.
            return ObjectTypeFilterValid && (!IsCollectionDossier || _serverFeatureSet.CollectionDossierSupportsTypeFiltering.IsAvailable);
        }

        private Task<DataObjectList> GetDossierMassDataWithTypes(int pageIndex, int entriesPerPage, IEnumerable<ObjectTypeName>? requestedObjectTypeNames)
        {
            if (IsCollectionDossier)
            {
                return GetCollectionDossier(pageIndex, entriesPerPage, requestedObjectTypeNames);
            }

            return GetDossier(pageIndex, entriesPerPage, requestedObjectTypeNames);
        }

        private async Task<DataObjectList> GetDossier(int pageIndex, int entriesPerPage, IEnumerable<ObjectTypeName>? requestedObjectTypeNames)
        {
            return await _backend.GetDossier(ObjectTypeName!, SourceGguid!, requestedObjectTypeNames, ReplaceWildcard(SearchTerm), _customOrdering, pageIndex, entriesPerPage, _loadCancellationTokenSource.Token);
        }

        private async Task<DataObjectList> GetCollectionDossier(int pageIndex, int entriesPerPage, IEnumerable<ObjectTypeName>? requestedObjectTypeNames)
        {
            var sourceCoreDataObject = await GetSourceAsync();
            // Only the corporate group scope passes true, and AddressOverall passes false.
            var legalForm = DossierType == DossierType.AddressCorporateGroup;

            // The collection dossier is keyed by the organisation GUID: a company's own GGUID, or
            // a contact person's primary organisation.
            return await _backend.GetCollectionDossier(GetOrganizationGuid(sourceCoreDataObject)!, legalForm, requestedObjectTypeNames, ReplaceWildcard(SearchTerm), pageIndex, entriesPerPage, _loadCancellationTokenSource.Token);
        }

        private string? ReplaceWildcard(string? searchTerm)
        {
            // Maps the user wildcard "*" to "%", so "inv*" becomes "inv%". A null term stays null,
            // and since SearchTerm returns null when empty, no search is sent.
            return searchTerm?.Replace('*', '%');
        }

        /// <summary>
        /// Returns a completed null task when no source reference is set, so callers must handle a
        /// null object.
        /// </summary>
        public Task<ICoreDataObject?> GetSourceAsync()
        {
            if (_sourceCoreDataObjectReference == null)
            {
                return Task.FromResult((ICoreDataObject?)null);
            }

            return _sourceCoreDataObjectReference.GetAsync();
        }

        private void ResolveTargetFieldsForDossierMassdata(DataObjectList dossierObjectList, GUID sourceObjectGuid)
        {
            foreach (var dossierDataObject in dossierObjectList.Objects.OfType<DossierDataObject>())
            {
                dossierDataObject.ResolveTargetFields(sourceObjectGuid);
            }
        }

        #endregion

        #region Dossier type specific code

        /// <summary>
        /// Runs under the ProgressTracker, so loading the full object counts as ongoing work before
        /// navigation.
        /// </summary>
        public override async Task SelectDataObjectAsync(ICoreDataObject dataObject)
        {
            await ProgressTracker.ExecuteAsync(async () =>
            {
                var coreDataObjectToNavigateTo = await GetCoreDataObjectToNavigateTo(dataObject);

                await base.SelectDataObjectAsync(coreDataObjectToNavigateTo);
            });
        }

        /// <summary>
        /// Loads the full object by the dossier entry's type and GGUID; if the backend throws, the
        /// dossier entry itself is used so that navigation still happens.
        /// </summary>
        private async Task<ICoreDataObject> GetCoreDataObjectToNavigateTo(ICoreDataObject dossierCoreDataObject)
        {
            try
            {
                return await _dataObjectRepository.GetAsync(dossierCoreDataObject.ObjectType, dossierCoreDataObject.GGUID);
            }
            catch (BackendException)
            {
                return dossierCoreDataObject;
            }
        }

        /// <summary>
        /// The lock makes cancelling the current source and creating the next one a single step,
        /// and the next load reads the new token.
        /// </summary>
        public override void AbortLoading()
        {
            lock (_loadLock)
            {
                _loadCancellationTokenSource?.Cancel();
                _loadCancellationTokenSource = new CancellationTokenSource();
            }
        }

        #endregion

        #region DossierType

        public DossierType DossierType
        {
            get { return _dossierType; }
            // Raises DossierTypeChanged only when the value actually changes.
            private set
            {
                if (_dossierType == value)
                {
                    return;
                }

                _dossierType = value;

                DossierTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler? DossierTypeChanged;

        /// <summary>
        /// Set only by Clone, so the clone opens on the same dossier type when its own address
        /// offers that type.
        /// </summary>
        private DossierType? StartupDossierType { get; set; }

        /// <summary>
        /// The type is set first, so UpdateCustomOrderingOnDossierTypeChange and GetCaption see the
        /// new scope. It is then remembered, the data is cleared and the item reloads.
        /// </summary>
        private async Task UpdateDossierTypeAsync(DossierType dossierType)
        {
            if (DossierType == dossierType)
            {
                return;
            }

            DossierType = dossierType;
            UpdateCustomOrderingOnDossierTypeChange();
            Caption = GetCaption(dossierType);

            await StoreDossierTypeAsync(dossierType);

            Reset();

            await ReloadAsync();
        }

        /// <summary>
        /// Returns a value indicating whether the dossier is a collection dossier.
        /// </summary>
        private bool GetIsCollectionDossier()
        {
            return DossierType == DossierType.AddressCorporateGroup || DossierType == DossierType.AddressOverall;
        }

        private async Task InitializeDossierTypesAsync()
        {
            // Only an address source with the collection dossier feature gets several scopes;
            // every other source gets the single Regular type.
            if (!AddressCollectionDossierAvailable())
            {
                InitializeRegularDossier();

                return;
            }

            var sourceCoreDataObject = await GetSourceAsync();

            // AddressCollectionDossierAvailable needs ObjectTypeName, which comes from the source
            // reference, so a reference exists at this point.
            InitializeAddressCollectionDossier(sourceCoreDataObject!);
        }

        private void InitializeRegularDossier()
        {
            DossierType = DossierType.Regular;
            _availableDossierTypes = GetRegularDossierTypes().ToArray();
            Caption = GetCaption(DossierType);
        }

        /// <summary>
        /// A startup type from Clone is used only if this address offers it; otherwise
        /// GetActiveDossierType decides, and it may return a type remembered in the application
        /// states.
        /// </summary>
        private void InitializeAddressCollectionDossier(ICoreDataObject coreDataObject)
        {
            _availableDossierTypes = GetAddressCollectionDossierTypes(coreDataObject).ToArray();

            if (StartupDossierType != null && _availableDossierTypes.Contains(StartupDossierType.Value))
            {
                DossierType = StartupDossierType.Value;
            }
            else
            {
                DossierType = GetActiveDossierType(coreDataObject, _applicationStates);
            }

            Caption = GetCaption(DossierType);
        }

        private bool AddressCollectionDossierAvailable()
        {
            return ObjectTypeName == ObjectTypeNames.Address && _featureSet.CollectionDossier.IsAvailable;
        }

        private IEnumerable<DossierType> GetRegularDossierTypes()
        {
            yield return DossierType.Regular;
        }

        /// <summary>
        /// A non-address source, or an address with no organisation GUID, gets Regular. A contact
        /// person gets the remembered contact person type, or ContactPerson when none is stored. A
        /// company gets the remembered company type, or Company.
        /// </summary>
        private DossierType GetActiveDossierType(ICoreDataObject? coreDataObject, IApplicationStates? applicationStates)
        {
            if (coreDataObject?.ObjectTypeName != ObjectTypeNames.Address)
            {
                return DossierType.Regular;
            }

            var organizationGuid = GetOrganizationGuid(coreDataObject);

            if (organizationGuid == null)
            {
                return DossierType.Regular;
            }

            if (!IsCompany(coreDataObject))
            {
                return applicationStates?.ContactPersonDossierType.Value ?? DossierType.ContactPerson;
            }

            return applicationStates?.CompanyDossierType.Value ?? DossierType.Company;
        }

        /// <summary>
        /// Regular stands alone. Otherwise the person's own scope comes first, then AddressOverall,
        /// and AddressCorporateGroup only when the server supports it. For example, a company on
        /// such a server yields Company, AddressOverall, AddressCorporateGroup, and a contact
        /// person on another server yields ContactPerson, AddressOverall.
        /// </summary>
        private IEnumerable<DossierType> GetAddressCollectionDossierTypes(ICoreDataObject coreDataObject)
        {
            var defaultDossierType = GetDefaultDossierType(coreDataObject);

            if (defaultDossierType == DossierType.Regular)
            {
                yield return DossierType.Regular;
                yield break;
            }

            yield return defaultDossierType;

            yield return DossierType.AddressOverall;

            if (_serverFeatureSet.CorporateGroupDossier.IsAvailable)
            {
                yield return DossierType.AddressCorporateGroup;
            }
        }

        /// <summary>
        /// Uses the same rules as GetActiveDossierType but ignores any remembered types, so the
        /// first section always matches the kind of address.
        /// </summary>
        private DossierType GetDefaultDossierType(ICoreDataObject? coreDataObject)
        {
            if (coreDataObject?.ObjectTypeName != ObjectTypeNames.Address)
            {
                return DossierType.Regular;
            }

            var organizationGuid = GetOrganizationGuid(coreDataObject);

            if (organizationGuid == null)
            {
                return DossierType.Regular;
            }

            if (!IsCompany(coreDataObject))
            {
                return DossierType.ContactPerson;
            }

            return DossierType.Company;
        }

        /// <summary>
        /// For a contact person the string in the PRIMARYORGANISATION field is converted to a GUID;
        /// for a company the address's own GGUID is used; any other object gives null.
        /// </summary>
        private GUID? GetOrganizationGuid(ICoreDataObject? coreDataObject)
        {
            if (coreDataObject?.ObjectTypeName != ObjectTypeNames.Address)
            {
                return null;
            }

            if (!IsCompany(coreDataObject))
            {
                return (GUID?)coreDataObject[(FieldName)"PRIMARYORGANISATION"].GetValue<string>();
            }

            return coreDataObject.GGUID;
        }

        /// <summary>
        /// Remembers the chosen type for companies and for contact persons separately, and only
        /// while RememberCollectionDossierType is available, so GetActiveDossierType can restore it
        /// later.
        /// </summary>
        private async Task StoreDossierTypeAsync(DossierType dossierType)
        {
            if (!_featureSet.RememberCollectionDossierType.IsAvailable)
            {
                return;
            }

            var sourceCoreDataObject = await GetSourceAsync();

            if (sourceCoreDataObject == null)
            {
                return;
            }

            if (IsCompany(sourceCoreDataObject))
            {
                _applicationStates.CompanyDossierType.Value = dossierType;
                return;
            }

            _applicationStates.ContactPersonDossierType.Value = dossierType;
        }

        private bool IsCompany(ICoreDataObject coreDataObject)
        {
            return AddressUtil.GetAddressType(coreDataObject) == AddressUtil.AddressType.Company;
        }

        #endregion

        #region Object type filtering

        public IReadOnlyCollection<ObjectType>? AvailableFilterObjectTypes
        {
            get { return _dossierObjectTypes; }
        }

        /// <summary>
        /// True after SetObjectTypeFilter has applied a filter and false after
        /// ClearObjectTypeFilter, so an empty FilteredObjectTypes can be told apart from having no
        /// filter.
        /// </summary>
        public bool ObjectTypeFilterValid { get; private set; }

        public IReadOnlyCollection<ObjectType>? FilteredObjectTypes { get; private set; }

        /// <summary>
        /// Any exception leaves _dossierObjectTypes null and drops the pending filter, so later
        /// SetObjectTypeFilter calls are buffered again.
        /// </summary>
        private void InitializeObjectTypeFilter()
        {
            try
            {
                _dossierObjectTypes = CalculateDossierObjectTypes(_session.Settings.Dossier).ToArray();

                if (_pendingFilteredObjectTypes != null)
                {
                    SetObjectTypeFilter(_pendingFilteredObjectTypes);
                }

                _pendingFilteredObjectTypes = null;
            }
            catch (Exception)
            {
                _dossierObjectTypes = null;
                _pendingFilteredObjectTypes = null;
            }
        }

        /// <summary>
        /// Keeps, in settings order, the type names that the repository both lists and can resolve.
        /// If the definition has VisibleTypes, the result is narrowed to them and also kept in
        /// _restrictedTypes. For example, settings [A, B, C], a repository that knows A and C, and
        /// visible types [C, D] give [C].
        /// </summary>
        private IEnumerable<ObjectType?> CalculateDossierObjectTypes(DossierSettingsObject? dossierSettings)
        {
            if (dossierSettings == null)
            {
                return Enumerable.Empty<ObjectType>();
            }

            var availableTypeNames = new HashSet<ObjectTypeName>(_objectTypeDefinitionRepository.ObjectTypeNames);

            var availableObjectTypes = dossierSettings.AvailableObjectTypes
                                                      .Where(objectTypeName => availableTypeNames.Contains(objectTypeName))
                                                      .Select(objectTypeName =>
                                                      {
                                                          if (_objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out var objectType))
                                                          {
                                                              return objectType;
                                                          }

                                                          return null;
                                                      }).Where(objectType => objectType != null);


            if ((Definition as DossierMassDataContextItemDefinition)?.VisibleTypes is { } visibleTypes)
            {
                _restrictedTypes = availableObjectTypes.Intersect(visibleTypes).ToArray();

                return _restrictedTypes;
            }

            return availableObjectTypes;
        }

        /// <summary>
        /// Before the dossier types are known, the input is only stored. After that, it is narrowed
        /// to the dossier types, so a filter [A, X] against dossier types [A, B] becomes [A], and a
        /// null input becomes an empty filter.
        /// </summary>
        public void SetObjectTypeFilter(IEnumerable<ObjectType> filteredObjectTypes)
        {
            if (_dossierObjectTypes == null)
            {
                _pendingFilteredObjectTypes = filteredObjectTypes.ToArray();

                return;
            }

            var dossierObjectTypeSet = new HashSet<ObjectType>(_dossierObjectTypes);

            FilteredObjectTypes = (filteredObjectTypes ?? Enumerable.Empty<ObjectType>()).Where(objectType => dossierObjectTypeSet.Contains(objectType)).ToArray();
            ObjectTypeFilterValid = true;
        }

        public void ClearObjectTypeFilter()
        {
            FilteredObjectTypes   = null;
            ObjectTypeFilterValid = false;
        }

        #endregion

        #region Section related code

        public IEnumerable<MassDataSection> AvailableSections { get; private set; }

        public MassDataSection CurrentSection { get; private set; }

        public event EventHandler? SectionChanging;

        public event EventHandler? SectionChanged;

        /// <summary>
        /// Sets the current dossier mass data section and updates the dossier accordingly.
        /// </summary>
        /// <param name="section">The dossier mass data section to set as current.</param>
        public async Task SetSectionAsync(MassDataSection section)
        {
            // Sections that are not dossier sections, and the section that is already current, are
            // ignored.
            if (section is not DossierMassDataSection dossierSection || dossierSection == CurrentSection)
            {
                return;
            }

            SectionChanging?.Invoke(this, EventArgs.Empty);

            try
            {
                // CurrentSection changes before the reload, and the finally block makes sure
                // SectionChanged follows SectionChanging even if the update throws.
                CurrentSection = section;

                await UpdateDossierTypeAsync(dossierSection.DossierType);
            }
            finally
            {
                SectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void InitializeSections(IEnumerable<DossierType> dossierTypes, DossierType activeDossierType)
        {
            // Built lazily from the type list, so each enumeration creates the section objects
            // again through CreateSectionFromDossierType.
            AvailableSections = dossierTypes.Select(CreateSectionFromDossierType);

            InitializeCurrentSection(activeDossierType);
        }

        private void InitializeCurrentSection(DossierType currentDossierType)
        {
            // Picks the first section with the active type, or null if none matches.
            CurrentSection = AvailableSections.OfType<DossierMassDataSection>().FirstOrDefault(section => section.DossierType == currentDossierType);
        }

        private DossierMassDataSection CreateSectionFromDossierType(DossierType type)
        {
            return new DossierMassDataSection(GetCaption(type), type);
        }

        public string? SearchTerm
        {
            get
            {
                // An empty term is returned as null, which the offline handling and
                // ReplaceWildcard treat as no search.
                return !string.IsNullOrEmpty(_searchTerm) ? _searchTerm : (string?)null;
            }
            set
            {
                // SearchCriteriaChanged is raised on every assignment, even when the term is
                // unchanged.
                _searchTerm = value;
                
                SearchCriteriaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool TagSearchAvailable => false;

        public IReadOnlyCollection<ICoreSmartTag> SearchedTags { get; } = Array.Empty<ICoreSmartTag>();

        public event EventHandler? SearchCriteriaChanged;

        /// <summary>
        /// Clears the current pages before LoadAsync, so the results for the new term start from an
        /// empty list.
        /// </summary>
        public async Task ExecuteSearchAsync(string? searchTerm)
        {
            SearchTerm = searchTerm;

            Reset();
            
            await LoadAsync();
        }

        /// <summary>
        /// Searching by tag is not offered, which TagSearchAvailable also reports.
        /// </summary>
        public Task ExecuteSearchAsync(string? searchTerm, IEnumerable<ICoreSmartTag> tags)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Clears the term, the message and the data without starting a new load.
        /// </summary>
        public void ClearSearch()
        {
            SearchTerm = string.Empty;
            Message    = MassDataMessage.None;

            Reset();
        }

        #endregion

        #region Ordering

        public IReadOnlyList<IQueryOrdering> Ordering => _customOrdering ?? Array.Empty<IQueryOrdering>();

        public event EventHandler? OrderingChanged;

        /// <summary>
        /// Custom ordering is offered only for non-collection dossiers and when the DossierOrdering
        /// feature is available.
        /// </summary>
        public bool CustomOrderingAvailable => !IsCollectionDossier && _featureSet.DossierOrdering.IsAvailable;

        public event EventHandler? CustomOrderingAvailableChanged;
        
        public bool CustomOrderingSet => _customOrdering != null;

        /// <summary>
        /// When nothing has loaded yet, the ordering is only stored and is used by the next load.
        /// </summary>
        public async Task ReorderCustomAsync(IReadOnlyList<IQueryOrdering> customOrdering)
        {
            SetCustomOrdering(customOrdering);

            if (Loaded)
            {
                Reset();
                
                await ReloadAsync();
            }
        }

        /// <summary>
        /// A custom ordering is dropped when it is not available, and passing null returns to the
        /// default order. OrderingChanged fires only when the resulting sequence differs, so going
        /// from the default to [x] raises it while setting [x] again does not.
        /// </summary>
        private void SetCustomOrdering(IReadOnlyList<IQueryOrdering> customOrdering)
        {
            var originalOrdering = Ordering;
            _customOrdering = CustomOrderingAvailable ? customOrdering : null;

            var newOrdering = Ordering;

            if ((originalOrdering == null && newOrdering == null) ||
                (originalOrdering != null && newOrdering != null && originalOrdering.SequenceEqual(newOrdering)))
            {
                return;
            }

            OrderingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// When the new type is not a collection dossier, any custom ordering is cleared. The
        /// availability event is always raised because switching types can change
        /// CustomOrderingAvailable.
        /// </summary>
        private void UpdateCustomOrderingOnDossierTypeChange()
        {
            if (!IsCollectionDossier)
            {
                SetCustomOrdering(null!);
            }

            CustomOrderingAvailableChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Listeners are told of an ordering change caused by the query only while no custom
        /// ordering is set.
        /// </summary>
        protected override void OnQueryChanged(IQueryProcessor queryProcessor)
        {
            base.OnQueryChanged(queryProcessor);

            if (CustomOrderingSet)
            {
                return;
            }

            OrderingChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// ContactPerson and Regular have no caption of their own and both use the general dossier
        /// caption.
        /// </summary>
        private string GetCaption(DossierType dossierType)
        {
            return dossierType switch
            {
                DossierType.Company                  => Strings.DossierAddressCompanyScope,
                DossierType.AddressCorporateGroup => Strings.DossierAddressCorporateScope,
                DossierType.AddressOverall                  => Strings.DossierAddressOverallScope,
                _                                    => Strings.DossierCaption,
            };
        }

        #endregion

        #region Context item cloning
        /// <summary>
        /// The clone gets the same services but no progress tracker. Its own
        /// InitializeDataObjectSource call is its first, so it does not reload. Its filter is
        /// stored as pending until its LoadInitialAsync, the loaded objects are copied into a new
        /// CoreMassData, and the custom ordering is kept only if the clone's
        /// CustomOrderingAvailable allows it.
        /// </summary>
        public IContextItem Clone()
        {
            var clone = new DossierMassDataContextItem(_backend, _coreDataObjectFactory,
                                                       _dataObjectRepository,
                                                       _dateFormatter,
                                                       _crossDispatcher,
                                                       _session,
                                                       _objectTypeDefinitionRepository,
                                                       _serverFeatureSet,
                                                       _featureSet,
                                                       _applicationStates);

            clone.Initialize(Definition);
            clone.InitializeDataObjectSource(_sourceCoreDataObjectReference);

            clone.StartupDossierType = DossierType;

            if (ObjectTypeFilterValid)
            {
                clone.SetObjectTypeFilter(FilteredObjectTypes!);
            }

            clone.PageSize = PageSize;
            clone.Caption = Caption;
            if (MassData != null)
            {
                clone.ReplaceMassData(new CoreMassData(MassData.Objects));
            }

            clone.Message = Message;

            if (CustomOrderingSet)
            {
                clone.SetCustomOrdering(_customOrdering!);
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// The handler is removed before the base unload, so a replaced source no longer triggers
        /// reloads on an unloaded item.
        /// </summary>
        protected override void OnUnload()
        {
            DetachFromSourceReplacedEvent();

            base.OnUnload();
        }

        #region Internal dossier section implementation

        /// <summary>
        /// Holds the dossier type behind each section, so that SetSectionAsync can turn a chosen
        /// section into a type change.
        /// </summary>
        internal class DossierMassDataSection : MassDataSection
        {
            public DossierType DossierType { get; }

            public DossierMassDataSection(string caption, DossierType dossierType) : base(caption)
            {
                DossierType = dossierType;
            }
        }

        #endregion
    }
}

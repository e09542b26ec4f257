/*
 * Builds the application's dependency container in one fixed sequence, combining registrations
 * shared by every app with hooks for the platform and the product. The platform registry is passed
 * to the constructor and supplies assemblies and a storage provider type before its own Initialize
 * runs. The product subclass fills two abstract hooks and may override one virtual hook. The
 * explicit Initialize method is the only entry point. It runs the private registration steps and
 * the hooks in a set order, then calls the platform's OnServicesRegistered once everything has
 * been registered.
 */
using System;
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Service;
using DorvaLin.Core.DSL.ViewModel.Properties;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Properties;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Storage.Properties;
using LorleRix.Backend;
using DorvaLin.Core.Framework.Properties;
using DorvaLin.CrossApp.Core.Lifecycle;

namespace DorvaLin.CrossApp.Core
{
    /// <summary>
    /// Abstract, so only a product subclass can be created. The subclass must implement
    /// InitializeProductStaticComponents and RegisterProductComponents. Registration starts only
    /// when a caller holding the object as IServiceRegistry calls Initialize.
    /// </summary>
    public abstract class ServiceRegistry : IServiceRegistry
    {
        /// <summary>
        /// The platform half of the registration. It is read in RegisterAssemblies and
        /// RegisterBaseComponents before its own Initialize is called, then it is initialized and
        /// notified at the end.
        /// </summary>
        private readonly IPlatformServiceRegistry _platformServiceRegistry;

        /// <summary>
        /// The argument must not be null. Nothing here checks it, and the first dereference is in
        /// RegisterAssemblies, which throws a NullReferenceException at the start of Initialize.
        /// </summary>
        protected ServiceRegistry(IPlatformServiceRegistry platformServiceRegistry)
        {
            _platformServiceRegistry = platformServiceRegistry;
        }
        
        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an IServiceRegistry
        /// reference and not through the concrete class. Each step below has side effects on the
        /// static IOC container. Calling this a second time would repeat every registration, and
        /// the result depends on how IOC handles duplicates.
        /// </summary>
        void IServiceRegistry.Initialize()
        {
            // Runs first, so the assembly repository is in the container before any later step or
            // hook runs. It reads the platform's CoreAssembly and ProductAssembly while the
            // platform registry is still uninitialized.
            RegisterAssemblies();

            // This product hook runs after the assembly repository exists and before any shared
            // service is registered. Whatever it sets up cannot resolve the services bound below.
            InitializeProductStaticComponents();

            // Reads the platform's StorageProviderType before the platform registry's own
            // Initialize has run, so that property must already be valid on a freshly constructed
            // platform registry.
            RegisterBaseComponents();

            // The bulk of the shared bindings. It also calls the overridable
            // OnRegisterAppSpecificComponents before any of its own registrations.
            RegisterCrossPlatformComponents();

            // File-opening bindings are kept separate but still run before the platform step. The
            // platform therefore sees them already registered.
            RegisterFileOpeningComponents();

            // The platform registers its own services only after all shared ones exist. It comes
            // after the shared defaults and before the product step.
            _platformServiceRegistry.Initialize();

            // The product's registrations come after both the shared and the platform
            // registrations, making this the last registration step of the sequence.
            RegisterProductComponents();

            // Called only after every step above has finished without throwing. If any step
            // throws, the platform is never told that registration completed.
            _platformServiceRegistry.OnServicesRegistered();
        }

        /// <summary>
        /// Product hook run before any shared service is registered. Implementations should not
        /// resolve services from IOC here, because none of the shared bindings exist yet.
        /// </summary>
        protected abstract void InitializeProductStaticComponents();

        /// <summary>
        /// Product hook run after the shared and platform registrations, just before
        /// OnServicesRegistered.
        /// </summary>
        protected abstract void RegisterProductComponents();

        /// <summary>
        /// Collects the five assembly references the rest of the app looks up through
        /// IAssemblyRepository and registers them as one instance.
        /// </summary>
        private void RegisterAssemblies()
        {
            // CrossCoreAssembly is the assembly holding this base class, while
            // CrossProductAssembly comes from GetType(), the runtime subclass. For example, a
            // subclass compiled into a separate product assembly yields two different assemblies,
            // but a subclass in this same assembly makes both properties refer to the same one.
            // AppConstructAssemblies always has exactly two entries. They are identical whenever
            // AppConstructAssemblyInfo lives in this assembly.
            IAssemblyRepository repository = new AssemblyRepository
            {
                CrossCoreAssembly = typeof(ServiceRegistry).GetTypeInfo().Assembly,
                CrossProductAssembly = GetType().GetTypeInfo().Assembly,
                PlatformCoreAssembly = _platformServiceRegistry.CoreAssembly,
                PlatformProductAssembly = _platformServiceRegistry.ProductAssembly,
                AppConstructAssemblies = new[]
                {
                    typeof(AppConstructAssemblyInfo).GetTypeInfo().Assembly,
                    typeof(ServiceRegistry).GetTypeInfo().Assembly
                }
            };

            // Registered as an already-built instance rather than as a type, because its property
            // values are computed here and cannot be produced by constructing AssemblyRepository
            // from the container.
            IOC.RegisterSingleton(repository);
        }

        /// <summary>
        /// Holds only the storage provider binding, separated so it runs before the shared services
        /// are registered.
        /// </summary>
        private void RegisterBaseComponents()
        {
            // Uses the non-generic form, because the implementation type is known only at runtime
            // from the platform registry. A null or unsuitable type surfaces wherever IOC
            // validates or constructs it.
            IOC.RegisterSingletonLazy<VelreRa.Storage.IStorageProvider>(_platformServiceRegistry.StorageProviderType);
        }

        /// <summary>
        /// Registers the shared services grouped by area: utilities and HTTP, settings, model
        /// definitions, local storage and sync, framework services, view-model services, watch
        /// rendering, sessions, and app services. Three batches of declarations from assembly info
        /// classes are inserted between the groups, so the relative order of the calls is
        /// preserved.
        /// </summary>
        private void RegisterCrossPlatformComponents()
        {
            // The overridable hook runs before every shared binding below. An override that binds
            // an interface that is also bound later in this method competes with that later call,
            // and which binding wins depends on IOC's duplicate handling.
            OnRegisterAppSpecificComponents();

            // From here on, each call binds an interface to its implementation type by generic
            // arguments. Adding a service means adding one such line in the matching group, with
            // an interface the implementation actually implements.
            IOC.RegisterSingletonLazy<VelreRa.Util.ITimerFactory, VelreRa.Util.TimerFactory>();
            IOC.RegisterSingletonLazy<VelreRa.Util.IDateTimeInfoProvider, VelreRa.Util.DateTimeInfoProvider>();
            IOC.RegisterSingletonLazy<VelreRa.Util.IHashUtil, VelreRa.Util.HashUtil>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Http.IHttpSessionFactory, LorleRix.Backend.Http.HttpSessionFactory>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Serializers.IQueryFilterSerializer, LorleRix.Backend.Services.Querying.Serializers.QueryFilterSerializer>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.Serializers.ISmartTagFilterSerializer, LorleRix.Backend.Services.Querying.Serializers.SmartTagFilterSerializer>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Services.Querying.SqlBuilder.ISqlQueryBuilderFactory, LorleRix.Backend.Services.Querying.SqlBuilder.SqlQueryBuilderFactory>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Rest.IRestSessionFactory, LorleRix.Backend.Rest.RestSessionFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Backend.Caching.ISessionAwareCacheManager, DorvaLin.Core.Base.Backend.Caching.SessionAwareCacheManager>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Server.Feature.IServerFeatureSet, LorleRix.Backend.Server.Feature.ServerFeatureSet>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.Session.IBackendSession, LorleRix.Backend.Session.BackendSession>();
            IOC.RegisterSingletonLazy<IAuthBackend, AuthBackend>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Resource.Countries.ICountryRepository, DorvaLin.Core.Base.CountryRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Availability.IAvailabilitySet, DorvaLin.Core.Base.Availability.AvailabilitySet>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.Server.Property.IServerSettingsPropertyLoader, DorvaLin.Core.Base.Setting.Server.Property.ServerSettingsPropertyLoader>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.DataProvider.BuildTypes.IBuildTypeProvider, DorvaLin.Core.Base.Feature.DataProvider.BuildTypes.BuildTypeProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.ISettingStorageProvider, DorvaLin.Core.Base.Setting.SettingStorageProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.ISettings, DorvaLin.Core.Base.Setting.Settings>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Setting.IApplicationStates, DorvaLin.Core.Base.Setting.ApplicationStates>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Backend.Http.IHttpClientFactory, DorvaLin.Core.Base.Backend.Http.HttpClientFactory>();
            // Start of the model definition group: the definitions parser, its JSON serializer,
            // and the command, intent, scripting and object type definition repositories.
            IOC.RegisterSingletonLazy<ICraftyDefinitionsParser, CraftyDefinitionsParser>();
            IOC.RegisterSingletonLazy<IDefinitionJsonSerializer, DefinitionJsonSerializer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.ICommandDefinitionRepository, DorvaLin.Core.DSL.Model.CommandDefinitionRepository>();
            IOC.RegisterSingletonLazy<IIntentDefinitionRepository, IntentDefinitionRepository>();
            IOC.RegisterSingletonLazy<IScriptingDefinitionRepository, ScriptingDefinitionRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository, DorvaLin.Core.DSL.Model.ObjectTypeDefinitionRepository>();
            // Adds the model assembly's own service declarations right after the model
            // repositories and before any storage binding.
            RegisterServiceDeclarations(ModelAssemblyInfo.ServiceDeclarations);
            // Start of the storage and synchronization group: sync ids, the database backend and
            // its maintainers, database handlers, offline and pending file repositories, and the
            // sync processes.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.OpenSync.ISyncIdFactory, DorvaLin.Core.Storage.OpenSync.SyncIdFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Document.Strategy.IDocumentViewStorageStrategy, DorvaLin.Core.Storage.Files.Document.Strategy.CachingDocumentViewStorageStrategy>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.Sync.IDataObjectSynchronizationProcess, DorvaLin.Core.Storage.Common.Sync.DataObjectSynchronizationProcessChooserProxy>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.Backend.ILocalBackend, DorvaLin.Core.Storage.Common.Backend.DatabaseBackend>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.ILocalFileStorageMaintainer, DorvaLin.Core.Storage.Files.LocalFileStorageMaintainer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Metadata.Storage.Database.Migration.IMetadataDatabaseMaintainer, DorvaLin.Core.Storage.Metadata.Storage.Database.Migration.MetadataDatabaseMaintainer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.OpenSync.Database.IOpenSyncDatabaseMaintainer, DorvaLin.Core.Storage.OpenSync.Database.OpenSyncDatabaseMaintainer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.IDataObjectDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.DataObjectDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.IViewObjectDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.ViewObjectDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.ISyncDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.SyncDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.LinkDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkHierarchyDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.LinkHierarchyDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.DatabaseHandler.ISalesListDatabaseHandler, DorvaLin.Core.Storage.OpenSync.Database.SalesListDatabaseHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Offline.IOfflineFileRepository, DorvaLin.Core.Storage.Files.Offline.OfflineFileRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.Sync.IOfflineManager, DorvaLin.Core.Storage.Common.Sync.OfflineManager>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.Sync.ISynchronizationManager, DorvaLin.Core.Storage.Common.Sync.SynchronizationManager>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.OpenSync.IOpenSyncSynchronizationProcess, DorvaLin.Core.Storage.OpenSync.OpenSyncSynchronizationProcess>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.IStorageItemRepository, DorvaLin.Core.Storage.Files.StorageItemRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Offline.IPendingDocumentFileRepository, DorvaLin.Core.Storage.Files.Offline.PendingDocumentFileRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Offline.IPendingFileSynchronizationProcess, DorvaLin.Core.Storage.Files.Offline.PendingFileSynchronizationProcess>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Document.IDocumentFileRepository, DorvaLin.Core.Storage.Files.Document.DocumentFileRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.OpenSync.IOpenSyncConfiguration, DorvaLin.Core.Storage.OpenSync.OpenSyncConfiguration>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Common.Calculators.ILocalCalculators, DorvaLin.Core.Storage.Common.Calculators.LocalCalculators>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.WebApp.IWebAppPackageRepository, DorvaLin.Core.Storage.Files.WebApp.WebAppPackageRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Storage.Files.Resources.IResourceFileStorage, DorvaLin.Core.Storage.Files.Resources.ResourceFileStorage>();
            // The storage assembly's declarations follow the storage bindings, mirroring the
            // pattern used for the model assembly.
            RegisterServiceDeclarations(StorageAssemblyInfo.ServiceDeclarations);
            // Start of the framework group: app construct resolution, data handling, navigation,
            // commands, conditions and threading.
            IOC.RegisterSingletonLazy<IAppConstructTypeResolver, AppConstructTypeResolver>();
            // Qualified with Services, so the implementation is the AppConstructFactory in this
            // namespace's Services child namespace, while the resolver comes through the imported
            // AppConstruct namespace.
            IOC.RegisterSingletonLazy<IAppConstructFactory, Services.AppConstructFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.IObjectTypeTracker, DorvaLin.Core.Framework.Data.ObjectTypeTracker>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Scripting.Data.Formatting.IScriptValueFormatter, DorvaLin.Core.Framework.Scripting.Data.Formatting.ScriptValueFormatter>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Listener.ICoreDataObjectListenerCollectionFactory, DorvaLin.Core.Framework.Data.Listener.CoreDataObjectListenerCollectionFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.FieldHandler.IVirtualFieldHandlerRepository, DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Suggestion.Provider.ISuggestionProviderRepository, DorvaLin.Core.Framework.Data.Suggestion.Provider.SuggestionProviderRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Formatting.Currency.ICurrencyService, DorvaLin.Core.Framework.Data.Formatting.Currency.CurrencyService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Form.IFormModifierService, DorvaLin.Core.Framework.Form.FormModifierService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Layout.ILayoutModifierService, DorvaLin.Core.Framework.Layout.LayoutModifierService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Navigation.INavigationService, DorvaLin.Core.Framework.Navigation.NavigationService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Navigation.ITransitionResolverService, DorvaLin.Core.Framework.Navigation.TransitionResolverService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Command.ICommandHandlerFactory, DorvaLin.Core.Framework.Command.CommandHandlerFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Condition.IConditionHandlerRepository, DorvaLin.Core.Framework.Condition.ConditionHandlerRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.IFieldResolverService, DorvaLin.Core.Framework.Data.FieldResolverService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.RadialMenu.IRadialMenuViewModelFactory, DorvaLin.Core.Framework.RadialMenu.RadialMenuViewModelFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Common.Threading.ITaskExecutor, DorvaLin.Core.Framework.Common.Threading.TaskExecutor>();
            // NullNfcReader is the reader this shared step supplies. A platform or product that
            // needs a working reader has to register one in a later step, subject to how IOC
            // treats a second registration of INfcReader.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Common.Devices.Nfc.INfcReader, DorvaLin.Core.Framework.Common.Devices.Nfc.NullNfcReader>();
            // The framework assembly's declarations are registered after the framework bindings
            // and before the view-model group, several of whose interfaces live in the framework
            // namespaces.
            RegisterServiceDeclarations(FrameworkAssemblyInfo.ServiceDeclarations);
            // Start of the view-model group. Several framework-level interfaces, such as the
            // context, field widget, saver and radial menu ones, are bound here to implementations
            // from the view-model namespaces.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Context.IContextItemFactory, DorvaLin.Core.DSL.ViewModel.Context.ContextItemFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Context.IContextMatcher, DorvaLin.Core.DSL.ViewModel.Context.ContextMatcher>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Context.IContextItemImporter, DorvaLin.Core.DSL.ViewModel.Context.ContextItemImporter>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Widget.Field.IFieldWidgetViewModelFactory, DorvaLin.Core.DSL.ViewModel.Widget.Field.FieldWidgetViewModelFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Header.IToolbarItemViewModelFactory, DorvaLin.Core.DSL.ViewModel.Widget.Header.ToolbarItemViewModelFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Navigation.INavigationHelper, DorvaLin.Core.DSL.ViewModel.Navigation.NavigationHelper>();
            // Unqualified prefixes such as Lifecycle., Session. and Services. resolve relative to
            // this file's namespace, so these bindings point at types in this assembly.
            IOC.RegisterSingletonLazy<Lifecycle.IApplicationLifecycleService, Lifecycle.ApplicationLifecycleService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.RadialMenu.IRadialMenuItemViewModelCollectionFactory, DorvaLin.Core.DSL.ViewModel.RadialMenu.RadialMenuItemViewModelCollectionFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Map.IMapHtmlFrameViewModelHelper, DorvaLin.Core.DSL.ViewModel.Widget.Map.MapHtmlFrameViewModelHelper>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.ISurveyService, DorvaLin.Core.DSL.ViewModel.Service.SurveyService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.DependentObjects.IDependentObjectTreeFactory, DorvaLin.Core.DSL.ViewModel.Data.DependentObjects.DependentObjectTreeFactory>();
            IOC.RegisterSingletonLazy<Lifecycle.Handler.ILastLoginMessageFormatter, Lifecycle.Handler.LastLoginMessageFormatter>();
            IOC.RegisterSingletonLazy<Lifecycle.Handler.ILastLoginHelper, Lifecycle.Handler.LastLoginHelper>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Linking.ILinkSearchNavigationFactory, DorvaLin.Core.DSL.ViewModel.Data.Linking.LinkSearchNavigationFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Linking.ISpecialLinkSearchConfigurationProvider, DorvaLin.Core.DSL.ViewModel.Data.Linking.SpecialLinkSearchConfigurationProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.IFavorizingHandler, DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.FavorizingHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.IDataObjectFavorizer, DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.DataObjectFavorizer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.IViewObjectFavorizer, DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker.ViewObjectFavorizer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IFavorizingService, DorvaLin.Core.DSL.ViewModel.Service.FavorizingService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IDocumentFileService, DorvaLin.Core.DSL.ViewModel.Service.DocumentFileService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.Report.IReportService, DorvaLin.Core.DSL.ViewModel.Service.Report.ReportService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.InApp.IAppNetworkItemRepository, DorvaLin.Core.DSL.ViewModel.InApp.AppNetworkItemRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons.ICraftyIconResolvers, DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons.CraftyIconResolvers>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.IImageProviders, DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.ImageProviders>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch.ISmartSearcher, DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch.SmartSearcher>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch.ISmartSearchTypeParameterResolver, DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch.SmartSearchTypeParameterResolver>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IPublicHolidayProvider, DorvaLin.Core.DSL.ViewModel.Service.PublicHolidayProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Saver.Handler.IDataObjectSavingHandlerRepository, DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.DataObjectSavingHandlerRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Data.Saver.Progress.IDataObjectSavingProgressFactory, DorvaLin.Core.DSL.ViewModel.Data.Saver.Progress.DataObjectSavingProgressFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation.IBusinessCardAddressCreationService, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation.BusinessCardAddressCreationService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.IBusinessCardFactory, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.BusinessCardFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.IFieldWidgetExtensionFactory, DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.FieldWidgetExtensionFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Calendar.ICalendarRowHeightProvider, DorvaLin.Core.DSL.ViewModel.Widget.Calendar.CalendarRowHeightProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface.IRowHeightProvider, DorvaLin.Core.DSL.ViewModel.Service.RowHeight.RowHeightProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Permissions.IAccessRightRepository, DorvaLin.Core.DSL.ViewModel.Data.Permissions.AccessRightRepository>();
            // Two distinct IGeneralExceptionHandler interfaces, one under Service.ErrorHandling
            // and one under GeneralExceptionHandling, are each bound to the same
            // GeneralExceptionHandler type. These are two separate registrations, so whether both
            // resolve to a single shared instance depends on IOC.
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling.IGeneralExceptionHandler, DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling.GeneralExceptionHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling.IGeneralExceptionHandler, DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling.GeneralExceptionHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Map.IMapPopupContentProvider, DorvaLin.Core.DSL.ViewModel.Widget.Map.MapPopupContentProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.LinkActivation.ILinkActivationService, DorvaLin.Core.DSL.ViewModel.Features.LinkActivation.LinkActivationService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation.IProtocolHandlerService, DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation.ProtocolHandlerService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck.IAddressDuplicateCheckHandler, DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck.AddressDuplicateCheckHandler>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Selector.ICoreDataObjectSelector, DorvaLin.Core.DSL.ViewModel.Data.Selector.CoreDataObjectSelector>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.Suggestion.ISalutationPossibleValuesProvider, DorvaLin.Core.DSL.ViewModel.Service.Suggestion.SalutationPossibleValuesProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor.IParentsHierarchyAccessorFactory, DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor.ParentsHierarchyAccessorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search.IParentSearchNavigationFactory, DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search.ParentSearchNavigationFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.InApp.ISpecialInAppReferenceProvider, DorvaLin.Core.DSL.ViewModel.InApp.SpecialInAppReferenceProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut.IDesktopShortcutService, DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut.DesktopShortcutService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Navigation.IRecordSelectionNavigationFactory, DorvaLin.Core.DSL.ViewModel.Navigation.RecordSelectionNavigationFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.IAddressBookImportService, DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.AddressBookImportService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.ICsvConverter, DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.CsvConverter>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.IImportMappingsFileGenerator, DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport.ImportMappingsFileGenerator>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.IBusinessCardScannerService, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.BusinessCardScannerService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize.IBusinessCardRecognitionService, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize.BusinessCardRecognitionService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor.ICustomHtmlEditorProvider, DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor.CustomHtmlEditorProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp.ITimestampProvider, DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp.TimestampProvider>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage.ISecureCredentialsStorageService, DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage.SecureCredentialsStorageService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator.ICrossDocumentAnnotatorFactory, DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator.CrossDocumentAnnotatorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Navigation.IRecordNavigationFactory, DorvaLin.Core.DSL.ViewModel.Navigation.RecordNavigationFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents.IWebWidgetUserContentRepository, DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents.WebWidgetUserContentRepository>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue.IUngroupedWidgetValueEvaluatorFactory, DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue.UngroupedWidgetValueEvaluatorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.IGroupedWidgetValueEvaluatorFactory, DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue.GroupedWidgetValueEvaluatorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors.IDateTimeFieldWidgetValueAccessorFactory, DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors.DateTimeFieldWidgetValueAccessorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists.ICommandListPopupFactory, DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists.CommandListPopupFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.ExternalApps.IExternalAppConfigurationFactory, DorvaLin.Core.DSL.ViewModel.Service.ExternalApps.ExternalAppConfigurationFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors.ISelectorPopupBuilderFactory, DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors.SelectorPopupBuilderFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator.IVCardCreator, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator.VCardCreator>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Service.IInteractionRequestExecutor, DorvaLin.Core.DSL.ViewModel.Service.InteractionRequestExecutor>();
            // Start of the watch group: content and renderer factories, data and image loaders,
            // the content serializer and cache, and the synchronizer.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Rendering.IWatchContentFactory, DorvaLin.Core.Watch.Rendering.WatchContentFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Rendering.Renderer.IWatchRendererFactory, DorvaLin.Core.Watch.Rendering.Renderer.WatchRendererFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Rendering.Navigation.IWatchTargetFormResolver, DorvaLin.Core.Watch.Rendering.Navigation.WatchTargetFormResolver>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Data.IWatchFieldResolver, DorvaLin.Core.Watch.Data.WatchFieldResolver>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Data.IWatchDataLoader, DorvaLin.Core.Watch.Data.WatchDataLoader>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Data.IWatchImageLoader, DorvaLin.Core.Watch.Data.WatchImageLoader>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Storage.IWatchContentSerializer, DorvaLin.Core.Watch.Storage.WatchContentSerializer>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Storage.IWatchContentCache, DorvaLin.Core.Watch.Storage.WatchContentCache>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.Rendering.IWatchPageValueFactory, DorvaLin.Core.Watch.Rendering.WatchPageValueFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Watch.IWatchContentSynchronizer, DorvaLin.Core.Watch.WatchContentSynchronizer>();

            // Start of the session group: endpoint resolution, authentication, security
            // configuration and verification, storage maintenance, and the session holder.
            IOC.RegisterSingletonLazy<Session.Endpoint.ISessionEndpointResolver, Session.Endpoint.SessionEndpointResolver>();
            IOC.RegisterSingletonLazy<Session.Authentication.ISessionAuthenticatorFactory, Session.Authentication.SessionAuthenticatorFactory>();
            IOC.RegisterSingletonLazy<Session.Security.Configurator.ISessionSecurityConfigurator, Session.Security.Configurator.SessionSecurityConfigurator>();
            IOC.RegisterSingletonLazy<Session.Security.Verifier.ISessionSecurityVerifier, Session.Security.Verifier.SessionSecurityVerifier>();
            IOC.RegisterSingletonLazy<Session.Storage.ISessionStorageMaintainer, Session.Storage.SessionStorageMaintainer>();
            // The only RegisterTransient call in this file. Every other service here is registered
            // through RegisterSingletonLazy, a mapping, an instance, or a declaration.
            IOC.RegisterTransient<Session.Storage.ISessionMigrator, Session.Storage.SessionMigrator>();
            IOC.RegisterSingletonLazy<Session.IAppHttpSessionControllerFactory, Session.AppHttpSessionControllerFactory>();
            IOC.RegisterSingletonLazy<Session.IAppSessionParameterStorage, Session.AppSessionParameterStorage>();
            IOC.RegisterSingletonLazy<Session.IAppSessionRepository, Session.AppSessionRepository>();
            IOC.RegisterSingletonLazy<Session.IAppSessionFactory, Session.AppSessionFactory>();
            // The session holder is the target of the two mappings below. Removing or renaming
            // this registration leaves ISession and IAppSessionConfigurator with nothing to
            // resolve to.
            IOC.RegisterSingletonLazy<Session.ISessionHolder, Session.SessionHolder>();
            // Maps the shared ISession interface onto the ISessionHolder registration rather than
            // onto a concrete type, so session consumers are served through whatever the holder
            // registration provides.
            IOC.RegisterMapping<DorvaLin.Core.Base.Session.ISession, Session.ISessionHolder>();
            // Same mapping for IAppSessionConfigurator. Configuring the session and reading it
            // therefore both go through the ISessionHolder registration.
            IOC.RegisterMapping<Session.IAppSessionConfigurator, Session.ISessionHolder>();

            // Backend HTTP execution is bound to the native executor factory in this assembly's
            // Backend namespace, under the LorleRix interface.
            IOC.RegisterSingletonLazy<LorleRix.Backend.Http.IHttpExecutorFactory, Backend.Http.NativeHttpExecutorFactory>();
            // The web view default security provider is also bound to an implementation from this
            // assembly's Backend.Http.Security namespace.
            IOC.RegisterSingletonLazy<DorvaLin.Core.Framework.Common.Web.Security.IWebViewDefaultSecurityProvider, Backend.Http.Security.WebViewDefaultUserCertificateSecurityProvider>();

            // Start of the app-level group: environment reporting, login presets and QR codes,
            // language and customization services, push notifications, and crash handling.
            IOC.RegisterSingletonLazy<IEnvironmentReporter, EnvironmentReporter>();
            IOC.RegisterSingletonLazy<ILoginPresetService, LoginPresetService>();
            IOC.RegisterSingletonLazy<ILanguageService, DorvaLin.Core.DSL.ViewModel.Service.LanguageService>();
            IOC.RegisterSingletonLazy<ICustomizationsService, CustomizationsService>();
            IOC.RegisterSingletonLazy<DorvaLin.CrossApp.Core.Login.QrCode.ILoginQrCodeService, DorvaLin.CrossApp.Core.Login.QrCode.LoginQrCodeService>();
            // The platform push service is bound to the Null-prefixed type here. The general push
            // service on the next line is registered against its own interface.
            IOC.RegisterSingletonLazy<Services.PushNotifications.IPlatformPushNotificationService, Services.PushNotifications.NullPlatformPushNotificationService>();
            IOC.RegisterSingletonLazy<Services.PushNotifications.IPushNotificationService, Services.PushNotifications.PushNotificationService>();
            // The last shared binding. The crash handler is bound to the Null-prefixed
            // implementation in this shared step, and a different one would have to come from a
            // later registration step.
            IOC.RegisterSingletonLazy<Services.CrashReporting.ICrashHandler, Services.CrashReporting.NullCrashHandler>();
        }

        /// <summary>
        /// Base behavior registers the delayed executor factory, the feature set and the
        /// cross-thread dispatcher. An override that does not call the base skips all three, so it
        /// must bind those interfaces itself if anything resolves them.
        /// </summary>
        protected virtual void OnRegisterAppSpecificComponents()
        {
            // These three bindings are the only ones a subclass can replace before the shared
            // registrations run. Every other shared binding is made after this hook returns.
            IOC.RegisterSingletonLazy<VelreRa.Util.IDelayedExecutorFactory, VelreRa.Util.DelayedExecutorFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Feature.IFeatureSet, DorvaLin.Core.Base.Feature.FeatureSet>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.Base.Interface.ICrossDispatcher, DorvaLin.Core.Framework.Common.Threading.CrossDispatcher>();
        }

        /// <summary>
        /// Hands each declaration to IOC in enumeration order. An empty sequence registers nothing,
        /// and a null sequence throws when the loop begins.
        /// </summary>
        private void RegisterServiceDeclarations(System.Collections.Generic.IEnumerable<IServiceDeclaration> serviceDeclarations)
        {
            // No filtering or de-duplication happens here. Two equal declarations produce two
            // RegisterServiceDeclaration calls.
            foreach (IServiceDeclaration serviceDeclaration in serviceDeclarations)
                IOC.RegisterServiceDeclaration(serviceDeclaration);
        }

        /// <summary>
        /// Binds the parsers and services used when the app is asked to open a file: an entity file
        /// parser, vCard preprocessing and parsing, strategy selection, and archive document
        /// opening.
        /// </summary>
        private void RegisterFileOpeningComponents()
        {
            // The vCard preprocessor and parser follow this line, and the opening strategy factory
            // and services come after them. All are registered before the platform registry's
            // Initialize.
            IOC.RegisterSingletonLazy<LorleRix.DomainEntity.EntityParser.IGbtFileParser, LorleRix.DomainEntity.EntityParser.GbtFileParser>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser.IVCardPreprocessor, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser.VCardPreprocessor>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser.IVCardParser, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser.VCardParser>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.FileActivation.IFileOpeningStrategyFactory, DorvaLin.Core.DSL.ViewModel.Features.FileActivation.FileOpeningStrategyFactory>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.FileActivation.IFileOpeningService, DorvaLin.Core.DSL.ViewModel.Features.FileActivation.FileOpeningService>();
            IOC.RegisterSingletonLazy<DorvaLin.Core.DSL.ViewModel.Features.FileActivation.IArchiveDocumentFileOpeningService, DorvaLin.Core.DSL.ViewModel.Features.FileActivation.ArchiveDocumentFileOpeningService>();
        }

        /// <summary>
        /// A plain holder for the values set in RegisterAssemblies. It is private and sealed, so
        /// the only instance is the one built there and registered as IAssemblyRepository.
        /// </summary>
        private sealed class AssemblyRepository : IAssemblyRepository
        {
            /// <summary>
            /// Set to the assembly that contains ServiceRegistry itself.
            /// </summary>
            public Assembly CrossCoreAssembly { get; set; }

            /// <summary>
            /// Set to the runtime subclass's assembly, which can equal CrossCoreAssembly.
            /// </summary>
            public Assembly CrossProductAssembly { get; set; }

            /// <summary>
            /// Taken from the platform registry before that registry has been initialized.
            /// </summary>
            public Assembly PlatformCoreAssembly { get; set; }

            /// <summary>
            /// Also taken from the platform registry at the same early point.
            /// </summary>
            public Assembly PlatformProductAssembly { get; set; }

            /// <summary>
            /// Always a two-element array here. Its entries can be the same assembly, so consumers
            /// iterating it may visit one assembly twice.
            /// </summary>
            public Assembly[] AppConstructAssemblies { get; set; }
        }
    }
}

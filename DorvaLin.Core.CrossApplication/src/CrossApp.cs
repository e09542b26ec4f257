using System;
using System.Collections.Generic;
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Countries;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using VelreRa;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.Base.Feature.DataProvider.BuildTypes;
using DorvaLin.Core.DSL.ViewModel;
using LorleRix.Backend.Interface.Server.Feature;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.LocalFileStorage;
using DorvaLin.Core.Storage.OpenSync;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Database.Sync;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.Framework.Properties;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Database;
using DorvaLin.Core.Storage.Common.Opportunity;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Framework.WebApp;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Lifecycle;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using LorleRix.DomainEntity.EntityParser;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using DorvaLin.Core.Framework.App;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data.Saver.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.DSL.ViewModel.Command.Handler;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service.CrashReporting;
using DorvaLin.Core.DSL.ViewModel.Timestamp;
using DorvaLin.Core.DSL.ViewModel.HtmlNotes;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using DorvaLin.Core.DSL.ViewModel.Service.Protocol;
using DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.DSL.ViewModel.Service.Selector;
using DorvaLin.Core.DSL.ViewModel.Service.Suggestion;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;

namespace DorvaLin.Core.CrossApplication
{
    public class CrossApp
    {
        private readonly IPlatformApp _platformApp;
        private readonly IServerApp _serverApp;

        /// <summary>
        /// Public and settable. The ISession registration reads this property each time its factory
        /// runs, so assigning a different session here changes what later resolutions of ISession
        /// receive.
        /// </summary>
        public ISession Session { get; set; }

        /// <summary>
        /// Neither argument is checked for null. A null server or platform app only fails later,
        /// inside RegisterComponents. RegisterAssemblies dereferences both of them at its start.
        /// </summary>
        public CrossApp(IPlatformApp platformApp, IServerApp serverApp)
        {
            _platformApp = platformApp;
            _serverApp = serverApp;
        }

        /// <summary>
        /// Runs the whole startup wiring in a fixed order. Assemblies and languages come first
        /// because they are plain singletons built from the two layers. The server's static
        /// components are initialized before any shared registration. The platform and server
        /// layers register last, so every shared registration is already in place when their own
        /// RegisterComponents runs. Call this once per startup.
        /// </summary>
        public void RegisterComponents()
        {
            RegisterAssemblies();
            InitializeLanguages();
            _serverApp.InitializeStaticComponents();
            RegisterBaseComponents();
            RegisterCrossPlatformComponents();
            RegisterFileOpeningComponents();
            _platformApp.RegisterComponents();
            _serverApp.RegisterComponents();
        }

        private void RegisterAssemblies()
        {
            AssemblyRepository assemblyRepository = new AssemblyRepository();
            // The cross core assembly is the one containing CrossApp itself.
            assemblyRepository.CrossCoreAssembly = typeof(CrossApp).GetTypeInfo().Assembly;
            // Uses the runtime type of the server app. The product assembly is therefore whichever
            // assembly defines the concrete server class, not the assembly that declares
            // IServerApp.
            assemblyRepository.CrossProductAssembly = _serverApp.GetType().GetTypeInfo().Assembly;
            assemblyRepository.PlatformCoreAssembly = _platformApp.CoreAssembly;
            assemblyRepository.PlatformProductAssembly = _platformApp.ProductAssembly;
            // Only the assembly holding AppConstructAssemblyInfo is listed. App constructs defined
            // in any other assembly are not part of this array.
            assemblyRepository.AppConstructAssemblies = new[] { typeof(DSL.ViewModel.Properties.AppConstructAssemblyInfo).GetTypeInfo().Assembly };

            // Registered as a ready instance, so every consumer shares this one repository with
            // the assemblies set above.
            IOC.RegisterSingleton<DorvaLin.Core.Base.Interface.IAssemblyRepository>(assemblyRepository);
        }

        private void InitializeLanguages()
        {
            // The supported languages come from the server layer. Whatever list it returns,
            // including an empty one, is passed to the repository unchanged.
            IOC.RegisterSingleton<IAppLanguageRepository>(new AppLanguageRepository(_serverApp.SupportedLanguages));
        }

        private void RegisterBaseComponents()
        {
            // Storage and HTTP use types supplied by the platform layer, so each device
            // implementation decides the concrete class.
            IOC.RegisterSingletonLazy<IStorageProvider>(_platformApp.StorageProviderType);
            // Unlike its neighbours, the log manager is constructed immediately and assigned to
            // the static LogManager. Logging then works during the rest of startup. It also means
            // PlatformLogManagerType must be constructible at this point, using only what has been
            // registered before it.
            LogManager.PlatformLogManager = IOC.Construct<IPlatformLogManager>(_platformApp.PlatformLogManagerType);
            IOC.RegisterSingletonLazy<IHttpExecutorFactory>(_platformApp.HttpExecutorFactoryType);
        }

        /// <summary>
        /// Virtual hook for subclasses. The base version registers the executors and the feature
        /// set that the shared services may depend on.
        /// </summary>
        protected virtual void OnRegisterAppSpecificComponents()
        {
            IOC.RegisterSingletonLazy<IDelayedExecutorFactory, DelayedExecutorFactory>();
            IOC.RegisterSingletonLazy<ITaskExecutor, TaskExecutor>();
            IOC.RegisterSingletonLazy<IFeatureSet, FeatureSet>();
        }

        private void RegisterCrossPlatformComponents()
        {
            // Runs first within cross-platform registration so subclasses can add or change
            // app-specific services before the shared list. An override that does not call the
            // base method leaves out the delayed executor, task executor and feature set
            // registrations.
            OnRegisterAppSpecificComponents();

            //Util
            IOC.RegisterSingletonLazy<ITimerFactory, TimerFactory>();
            IOC.RegisterSingletonLazy<IDateTimeInfoProvider, DateTimeInfoProvider>();
            IOC.RegisterSingletonLazy<IHashUtil, HashUtil>();

            //Rest
            IOC.RegisterSingletonLazy<ITimeFieldNameRepository, TimeFieldNameRepository>();
            IOC.RegisterSingletonLazy<IFilterStringBuilder, FilterStringBuilder>();
            IOC.RegisterSingletonLazy<IRestCallExecutorFactory, XrmRestCallExecutorFactory>();

            // Caching
            IOC.RegisterSingletonLazy<Base.Backend.Caching.ISessionAwareCacheManager, Base.Backend.Caching.SessionAwareCacheManager>();
            IOC.RegisterSingletonLazy<IServerFeatureSet, ServerFeatureSet>();

            // The session is built eagerly through the container, not registered lazily. This way
            // the property holds an instance as soon as cross-platform registration finishes. It
            // depends on everything Session needs from the container being registered above this
            // line.
            Session = IOC.Construct<Session>();
            // The lambda captures this instance and reads the Session property when invoked, not
            // the value at registration time.
            IOC.RegisterSingletonLazy<ISession>(() => Session);

            IOC.RegisterSingletonLazy<ICountryRepository, CountryRepository>();
            IOC.RegisterSingletonLazy<IAvailabilitySet, AvailabilitySet>();
            IOC.RegisterSingletonLazy<IAppConfiguration, AppConfiguration>();

            IOC.RegisterSingletonLazy<IObjectTypeNameConfiguration, ObjectTypeNameConfiguration>();
            IOC.RegisterSingletonLazy<Base.Setting.Server.Property.IServerSettingsPropertyLoader, Base.Setting.Server.Property.ServerSettingsPropertyLoader>();

            IOC.RegisterSingletonLazy<IBuildTypeProvider, BuildTypeProvider>();

            IOC.RegisterSingletonLazy<IDefinitionJsonSerializer, DefinitionJsonSerializer>();
            IOC.RegisterSingletonLazy<IInAppDefinitionRepository, DSL.Model.InApp.InAppDefinitionRepository>();
            IOC.RegisterSingletonLazy<ICommandDefinitionRepository, CommandDefinitionRepository>();
            IOC.RegisterSingletonLazy<IScriptingDefinitionRepository, ScriptingDefinitionRepository>();
            IOC.RegisterSingletonLazy<IObjectTypeDefinitionRepository, ObjectTypeDefinitionRepository>();
            // The object type loader and loader factory of the older definition pipeline are not registered: no class implements
            // IObjectTypeLoader, and 016's LoaderFactory is another version's copy left out of the build (see 016's csproj).
            IOC.RegisterSingletonLazy<IAppsJsonParser, AppsJsonParser>();

            // Offline
            IOC.RegisterSingletonLazy<ISyncIdFactory, SyncIdFactory>();
            // Fully qualified because the document strategy namespace is not imported.
            IOC.RegisterSingletonLazy<Storage.LocalFileStorage.Document.Strategy.IDocumentViewStorageStrategy, Storage.LocalFileStorage.Document.Strategy.CachingDocumentViewStorageStrategy>();

            IOC.RegisterSingletonLazy<ISQLiteConnectionFactory, SQLiteConnectionFactory>();
            IOC.RegisterSingletonLazy<IApplicationStates, Base.Setting.ApplicationStates>();
            // The interface key maps to the chooser proxy. The concrete
            // DataObjectSynchronizationProcess is registered separately under its own class type
            // further down. Code asking for the interface therefore gets the proxy, and only code
            // asking for the class gets the process directly.
            IOC.RegisterSingletonLazy<IDataObjectSynchronizationProcess, DataObjectSynchronizationProcessChooserProxy>();

            IOC.RegisterSingletonLazy<Storage.Common.Backend.ILocalBackend, DatabaseBackend>();
            IOC.RegisterSingletonLazy<ILocalFileStorageMaintainer, LocalFileStorageMaintainer>();
            IOC.RegisterSingletonLazy<ISettings, Base.Setting.Settings>();
            // Both the interface and the implementation come from the setting storage namespace,
            // which is referenced by prefix rather than imported.
            IOC.RegisterSingletonLazy<Storage.SettingStorage.IOfflineTransitionHandler, Storage.SettingStorage.OfflineTransitionHandler>();

            IOC.RegisterSingletonLazy<Storage.Metadata.Storage.Database.Migration.IMetadataDatabaseMaintainer, Storage.Metadata.Storage.Database.Migration.MetadataDatabaseMaintainer>();
            IOC.RegisterSingletonLazy<IOpenSyncDatabaseMaintainer, OpenSyncDatabaseMaintainer>();
            // The metadata database handler, primary link database handler and metadata synchronization process of the older
            // storage are not registered: 019 leaves every copy of them out (another version's database handler base, see 019's csproj).
            IOC.RegisterSingletonLazy<IDataObjectDatabaseHandler, DataObjectDatabaseHandler>();
            IOC.RegisterSingletonLazy<IViewObjectDatabaseHandler, ViewObjectDatabaseHandler>();
            IOC.RegisterSingletonLazy<ISyncDatabaseHandler, SyncDatabaseHandler>();
            IOC.RegisterSingletonLazy<ILinkDatabaseHandler, LinkDatabaseHandler>();
            IOC.RegisterSingletonLazy<ISalesListDatabaseHandler, SalesListDatabaseHandler>();

            IOC.RegisterSingletonLazy<IOfflineFileRepository, OfflineFileRepository>();

            IOC.RegisterSingletonLazy<ISynchronizationManager, SynchronizationManager>();

            // Keyed by the concrete class rather than an interface, so resolving
            // IDataObjectSynchronizationProcess never returns this registration. The chooser proxy takes this class.
            IOC.RegisterSingletonLazy<Storage.LegacySync.LegacyDataObjectSynchronizationProcess, Storage.LegacySync.LegacyDataObjectSynchronizationProcess>();
            IOC.RegisterSingletonLazy<IOpenSyncSynchronizationProcess, OpenSyncSynchronizationProcess>();
            IOC.RegisterSingletonLazy<IStorageItemRepository, StorageItemRepository>();
            IOC.RegisterSingletonLazy<IPendingDocumentFileRepository, PendingDocumentFileRepository>();
            IOC.RegisterSingletonLazy<IPendingFileSynchronizationProcess, PendingFileSynchronizationProcess>();
            IOC.RegisterSingletonLazy<Storage.Files.Document.IDocumentFileRepository, Storage.Files.Document.DocumentFileRepository>();
            IOC.RegisterSingletonLazy<IOpenSyncConfiguration, OpenSyncConfiguration>();

            IOC.RegisterSingletonLazy<IOpportunityPositionRecalculator, OpportunityPositionRecalculator>();

            // Metadata
            IOC.RegisterSingletonLazy<IAppConstructTypeResolver, AppConstructTypeResolver>();
            IOC.RegisterSingletonLazy<IAppConstructFactory, AppConstructFactory>();

            IOC.RegisterSingletonLazy<IPermissionOwnerRepository, PermissionOwnerRepository>();

            IOC.RegisterSingletonLazy<ICurrencyService, CurrencyService>();

            IOC.RegisterSingletonLazy<IObjectTypeTracker, ObjectTypeTracker>();
            // Fully qualified to pick the team filter factory from the framework data namespace
            // explicitly.
            IOC.RegisterSingletonLazy<Core.Framework.Data.ITeamFilterFactory, Core.Framework.Data.TeamFilterFactory>();


            IOC.RegisterSingletonLazy<ICoreDataObjectListenerCollectionFactory, CoreDataObjectListenerCollectionFactory>();
            IOC.RegisterSingletonLazy<IVirtualFieldHandlerRepository, VirtualFieldHandlerRepository>();
            IOC.RegisterSingletonLazy<Core.Framework.Data.Suggestion.Provider.ISuggestionProviderRepository, Core.Framework.Data.Suggestion.Provider.SuggestionProviderRepository>();


            IOC.RegisterSingletonLazy<Framework.Form.IFormModifierService, Framework.Form.FormModifierService>();
            IOC.RegisterSingletonLazy<ILayoutModifierService, LayoutModifierService>();

            IOC.RegisterSingletonLazy<INavigationService, NavigationService>();
            IOC.RegisterSingletonLazy<ITransitionResolverService, TransitionResolverService>();

            IOC.RegisterSingletonLazy<ICommandHandlerFactory, CommandHandlerFactory>();
            IOC.RegisterSingletonLazy<IConditionHandlerRepository, ConditionHandlerRepository>();
            IOC.RegisterSingletonLazy<IFieldResolverService, FieldResolverService>();

            IOC.RegisterSingletonLazy<IWebAppFactory, WebAppFactory>();

            IOC.RegisterSingletonLazy<IScriptLibraryRepository, ScriptLibraryRepository>();

            IOC.RegisterSingletonLazy<IRadialMenuViewModelFactory, RadialMenuViewModelFactory>();

            // Framework service declarations are registered at this point in the sequence, between
            // the radial menu factory and the context services.
            RegisterServiceDeclarations(FrameworkAssemblyInfo.ServiceDeclarations);
            // These declare the framework's own services (value, date and duration formatting, definition modifier,
            // data object loader, history manipulator, web app navigation, context factory), which are internal to it.

            // The interface comes from the framework context namespace, while the implementation
            // comes from the view model context namespace. Both namespaces are imported, so the
            // full names make clear which type is meant on each side.
            IOC.RegisterSingletonLazy<Core.Framework.Context.IContextItemFactory, DSL.ViewModel.Context.ContextItemFactory>();
            IOC.RegisterSingletonLazy<DSL.ViewModel.Context.ICustomContextItemFactory, DSL.ViewModel.Context.CustomContextItemFactory>();
            IOC.RegisterSingletonLazy<DSL.ViewModel.Context.IContextItemTypeResolver, DSL.ViewModel.Context.ContextItemTypeResolver>();
            IOC.RegisterSingletonLazy<IContextMatcher, DSL.ViewModel.Context.ContextMatcher>();

            IOC.RegisterSingletonLazy<INavigationHelper, NavigationHelper>();
            // The older lifecycle service (017 Lifecycle/ApplicationLifecycleService) is left out of 017's build with the older start
            // chain it belongs to (AppDefinitionLoader, ApplicationInitializer, LoginViewModel; see 017's csproj), and so is every
            // user of the interface (LoginViewModel, 018 WindowManagerBase, 010 MainActivity): it is not registered.
            IOC.RegisterSingletonLazy<IRadialMenuItemViewModelCollectionFactory, DSL.ViewModel.RadialMenu.RadialMenuItemViewModelCollectionFactory>();

            IOC.RegisterSingletonLazy<IFavorizingService, FavorizingService>();
            
            IOC.RegisterSingletonLazy<IMapHtmlFrameViewModelHelper, MapHtmlFrameViewModelHelper>();
            IOC.RegisterSingletonLazy<ISurveyService, SurveyService>();

            IOC.RegisterSingletonLazy<IDependentObjectTreeFactory, DependentObjectTreeFactory>();

            IOC.RegisterSingletonLazy<ILastLoginMessageFormatter, LastLoginMessageFormatter>();
            IOC.RegisterSingletonLazy<ILastLoginHelper, LastLoginHelper>();
            
            // The older link flow (LinkHandler, LinkSearchNavigationRequestFactory) is left out of 017's build with the link
            // command handlers that alone use it (see 017's csproj); it is not registered.
            IOC.RegisterSingletonLazy<ILinkSearchQueryFilterFactory, LinkSearchQueryFilterFactory>();

            IOC.RegisterSingletonLazy<IFavorizingHandler, FavorizingHandler>();
            IOC.RegisterSingletonLazy<IDataObjectFavorizer, DataObjectFavorizer>();
            IOC.RegisterSingletonLazy<IViewObjectFavorizer, ViewObjectFavorizer>();
            IOC.RegisterSingletonLazy<IDocumentFileService, DocumentFileService>();
            IOC.RegisterSingletonLazy<ITeamFilterEvaluator, TeamFilterEvaluator>();
            IOC.RegisterSingletonLazy<DSL.ViewModel.Service.Report.IReportService, DSL.ViewModel.Service.Report.ReportService>();
            IOC.RegisterSingletonLazy<IAppViewModelRepository, AppViewModelRepository>();

            IOC.RegisterSingletonLazy<IImageLoaderProvider, ImageLoaderProvider>();
            IOC.RegisterSingletonLazy<DSL.ViewModel.Widget.Permissions.IPermissionItemFactory, DSL.ViewModel.Widget.Permissions.PermissionItemFactory>();
            IOC.RegisterSingletonLazy<ISmartSearcher, SmartSearcher>();
            IOC.RegisterSingletonLazy<ISmartSearchTypeParameterResolver, SmartSearchTypeParameterResolver>();

            IOC.RegisterSingletonLazy<IPublicHolidayProvider, PublicHolidayProvider>();
            IOC.RegisterSingletonLazy<ILanguageService, DSL.Customer.Implementation.LanguageService>();

            IOC.RegisterSingletonLazy<IDataObjectSavingHandlerRepository, DSL.ViewModel.Data.Saver.Handler.DataObjectSavingHandlerRepository>();
            IOC.RegisterSingletonLazy<IDataObjectSavingProgressFactory, DSL.ViewModel.Data.Saver.Progress.DataObjectSavingProgressFactory>();

            // The multiple file upload process is another version's progress flow, left out of 017's build with the older upload
            // handlers that alone use it (see 017's csproj): not registered.

            // The vCard address helper belongs to the older vCard/external card scanner flow, left out of 017's build with its users
            // (see 017's csproj; this version's flow is Features/BusinessCard and Features/FileActivation): not registered.

            // The field action button repository is internal to 017 in this version; its field widget accessory repository
            // makes and hands out the one instance (ActionButtons), and nothing resolves it from the container.

            IOC.RegisterSingletonLazy<IRowHeightProvider, DSL.ViewModel.Service.RowHeight.RowHeightProvider>();

            IOC.RegisterSingletonLazy<ILastLoginInformation, LastLoginInformation>();

            IOC.RegisterSingletonLazy<ICrashReportingInformation, CrashReportingInformation>();

            IOC.RegisterSingletonLazy<ITimestampProvider, TimestampProvider>();

            IOC.RegisterSingletonLazy<IZaldetorMimeMessageTinker, ZaldetorMimeMessageTinker>();
            IOC.RegisterSingletonLazy<IFingerprintLoginInformation, FingerprintLoginInformation>();

            // The older parents list item factory is left out of 017's build with the older parents list it serves (see 017's csproj).

            IOC.RegisterSingletonLazy<DSL.ViewModel.Data.Permissions.IAccessRightRepository, DSL.ViewModel.Data.Permissions.AccessRightRepository>();
            IOC.RegisterSingletonLazy<IGeneralExceptionHandler, GeneralExceptionHandler>();
            IOC.RegisterSingletonLazy<IMapPopupContentProvider, MapPopupContentProvider>();
            IOC.RegisterSingletonLazy<IHtmlEvaluator, HtmlEvaluator>();

            IOC.RegisterSingletonLazy<DSL.ViewModel.Features.ProtocolActivation.IProtocolHandlerService, DSL.ViewModel.Features.ProtocolActivation.ProtocolHandlerService>();

            // The MDM app config service is left out of 017's build with the older login it serves (OnLoginPageShown(LoginViewModel);
            // see 017's csproj), and so is every user of it (EntryViewModel, MdmAppConfigLifecycleHandler, 010 XActivityBase): not registered.

            IOC.RegisterSingletonLazy<IAddressDuplicateCheckHandler, AddressDuplicateCheckHandler>();
            // Service.Selector's DataObjectSelector is the older copy of Data.Selector's CoreDataObjectSelector (left out of 017's build);
            // the built one is registered here, as 021's ServiceRegistry registers it.
            IOC.RegisterSingletonLazy<DSL.ViewModel.Data.Selector.ICoreDataObjectSelector, DSL.ViewModel.Data.Selector.CoreDataObjectSelector>();
            // AddressTermPossibleValuesProvider is the older copy of SalutationPossibleValuesProvider (left out of 017's build): the built one.
            IOC.RegisterSingletonLazy<ISalutationPossibleValuesProvider, SalutationPossibleValuesProvider>();

            IOC.RegisterSingletonLazy<IPermissionConflictChecker, PermissionConflictChecker>();
        }

        /// <summary>
        /// Each declaration is handed to the container in enumeration order. An empty sequence
        /// registers nothing, and a null sequence throws when enumerated.
        /// </summary>
        private void RegisterServiceDeclarations(IEnumerable<Base.Service.IServiceDeclaration> serviceDeclarations)
        {
            foreach (Base.Service.IServiceDeclaration serviceDeclaration in serviceDeclarations)
            {
                IOC.RegisterServiceDeclaration(serviceDeclaration);
            }
        }

        /// <summary>
        /// Public, so file-opening services can also be registered outside RegisterComponents. When
        /// called from there, it runs after the cross-platform services and before the platform and
        /// server layers.
        /// </summary>
        public void RegisterFileOpeningComponents()
        {
            IOC.RegisterSingletonLazy<IGbtFileParser, GbtFileParser>();
            IOC.RegisterSingletonLazy<IVCardPreprocessor, VCardPreprocessor>();
            IOC.RegisterSingletonLazy<IVCardParser, VCardParser>();
            // The strategy factory and the parsers above are registered together with the services
            // below that are registered alongside them.
            IOC.RegisterSingletonLazy<DSL.ViewModel.Features.FileActivation.IFileOpeningStrategyFactory, DSL.ViewModel.Features.FileActivation.FileOpeningStrategyFactory>();
            IOC.RegisterSingletonLazy<DSL.ViewModel.Features.FileActivation.IFileOpeningService, DSL.ViewModel.Features.FileActivation.FileOpeningService>();
            // The card scanner opening service (an external scanner app) belongs to the older vCard flow left out of 017's build with
            // every user of it (see 017's csproj): not registered.
        }
    }
}

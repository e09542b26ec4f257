/*
 * Configures the PIA edition for the shared app framework. RegisterComponents binds each interface
 * it lists to a PIA, TortaVel or Open implementation through the IOC container.
 * InitializeStaticComponents fills static slots that are not resolved through IOC, namely the
 * current theme and the product-specific names repository. The supported language codes come from
 * a private array that is reachable only through the IServerApp interface. Code that later
 * resolves one of these interfaces, or reads the theme or name statics, gets the implementations
 * chosen here.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using DorvaLin.Core.CrossApplication.PIA.Login;
using DorvaLin.Core.CrossApplication.PIA.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Converter.ServerDateTime;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Login.Information;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.LegacySync;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Linking;
using LorleRix.Backend.Interface.QueryModifier;
using LorleRix.Backend.Interface.Server.Provider;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Rest.Common.Http;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.CrossApplication.PIA
{
    public class PIAApp : IServerApp
    {
        #region **************************************** runtime framework manipulation methods ****************************************
        /// <summary>
        /// Explicit interface implementation, so the list is reachable only through an IServerApp
        /// reference, not through PIAApp itself.
        /// </summary>
        IEnumerable<string> IServerApp.SupportedLanguages => _supportedLanguages;

        /// <summary>
        /// Each call pairs one interface with the concrete type the container supplies for it as a
        /// singleton.
        /// </summary>
        public void RegisterComponents()
        {
            // The two backend interfaces get different types: IOnlineBackend resolves to
            // OpenBackend, while IBackend resolves to CombinedBackend.
            IOC.RegisterSingletonLazy<LorleRix.Backend.IOnlineBackend, LorleRix.Backend.OpenBackend>();
            IOC.RegisterSingletonLazy<LorleRix.Backend.IBackend, CombinedBackend>();
            IOC.RegisterSingletonLazy<IServerTypeProvider, OpenServerTypeProvider>();


            IOC.RegisterSingletonLazy<VelreRa.Http.IWebServiceProvider, PIAWebServiceProvider>();

            // The login presets the app offers come from PIALoginInformationrepository.
            IOC.RegisterSingletonLazy<ILoginInformationRepository, PIALoginInformationrepository>();

            IOC.RegisterSingletonLazy<IDataObjectInitializerFactory, TortaVelDataObjectInitializerFactory>();

            IOC.RegisterSingletonLazy<IDialedPhoneCallFactory, TortaVelDialedPhoneCallFactory>();
            IOC.RegisterSingletonLazy<ICockpitSectionProvider, TortaVelCockpitSectionProvider>();
            // TortaVelCockpitSectionProvider is registered a second time, here for
            // ITimeFrameSyncInfoProvider, so one class serves both interfaces.
            IOC.RegisterSingletonLazy<ITimeFrameSyncInfoProvider, TortaVelCockpitSectionProvider>();
            IOC.RegisterSingletonLazy<IPermissionDecision, TortaVelPermissionDecision>();
            IOC.RegisterSingletonLazy<IRoleConfigurationProvider, TortaVelRoleConfigurationProvider>();
            IOC.RegisterSingletonLazy<IParticipantSelectorConfig, PIAParticipantSelectorConfig>();
            IOC.RegisterSingletonLazy<IWidgetViewModelFactory, PIAWidgetViewModelFactory>();

            // UI strings for this edition come from AppSpecificStringsPIA, which forwards some
            // texts to translations and returns empty strings for others.
            IOC.RegisterSingletonLazy<Base.Resource.Strings.IAppSpecificStrings, AppSpecificStringsPIA>();
            IOC.RegisterSingletonLazy<IProductProvider, PIAProductProvider>();
            IOC.RegisterSingletonLazy<IQueryModifierService, OpenQueryModifierService>();

            IOC.RegisterSingletonLazy<IPermissionValidator, TortaVelPermissionValidator>();
            IOC.RegisterSingletonLazy<IPermissionSelectorValidator, TortaVelPermissionSelectorValidator>();
            IOC.RegisterSingletonLazy<ITeamFilterStringBuilder, OpenTeamFilterSerializer>();
            IOC.RegisterSingletonLazy<IServerDateTimeConverter, OpenServerDateTimeConverter>();

            IOC.RegisterSingletonLazy<IOpportunityPositionHelper, OpportunityPositionHelperOpen>();
            IOC.RegisterSingletonLazy<ISpecialLinkDefinitionProvider, OpenSpecialLinkDefinitionProvider>();
            IOC.RegisterSingletonLazy<ILinkListGroupedByRolesBlacklistRepository, OpenLinkListGroupedByRolesBlacklistRepository>();

            IOC.RegisterSingletonLazy<IDownloadStrategyRepository, OpenDownloadStrategyRepository>();
            IOC.RegisterSingletonLazy<IProductInformationProvider, PIAProductInformationProvider>();
            IOC.RegisterSingletonLazy<IServerFieldNameProvider, OpenServerFieldNameProvider>();

            IOC.RegisterSingletonLazy<IDefaultRoleProvider, OpenDefaultRoleProvider>();
            IOC.RegisterSingletonLazy<VelreRa.Util.IAppInfoProvider, PIAAppInfoProvider>();
            IOC.RegisterSingletonLazy<IBackendLinkHandler, OpenBackendLinkHandler>();

            IOC.RegisterSingletonLazy<ILoginPictureProvider, PIALoginPictureProvider>();
            IOC.RegisterSingletonLazy<IQueryFilterFactory, OpenQueryFilterFactory>();
        }

        /// <summary>
        /// Assigns process-wide statics directly rather than through the container, so the values
        /// set here replace whatever was assigned before.
        /// </summary>
        public void InitializeStaticComponents()
        {
            Base.Resource.Theme.CurrentTheme = new PIATheme();

            // One repository instance is shared, so object type names and field names are looked
            // up through the same object.
            var repo = new OpenProductSpecificNamesRepository();
            ObjectTypeNames.ProductSpecificNamesRepository = repo;
            FieldNames.ProductSpecificNamesRepository = repo;
        }
        #endregion

        /// <summary>
        /// Holds the three language codes returned by IServerApp.SupportedLanguages.
        /// </summary>
        private readonly string[] _supportedLanguages = {"en", "de", "hu"};
    }
}

/*
 * Turns one app-network entry that points at a stored view into a navigation request. On
 * navigation it loads the view object from the backend and refuses link-join views when the server
 * does not support them. It then wraps the view in a mass-data context item and asks the
 * navigation decision service for a request to the table intent, with that item exported as the
 * main context. Display data comes from the view definition, the related in-app definition and the
 * parent group. Any failure reaches the caller as InvalidAppNetworkNavigationException.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Theming;
using Theme = DorvaLin.Core.Base.Theming.Theme;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Layout;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    internal class ViewAppNetworkItem : IAppNetworkItem
    {
        #region Fields

        private readonly IBackend _backend;
        private readonly ICoreViewObjectFactory _coreViewObjectFactory;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly InAppDefinition _relatedInAppDefinition;
        private readonly AppNetworkViewItemDefinition _networkDefinition;
        private readonly IServerFeatureSet _serverFeatureSet;

        #endregion

        #region Properties

        public AppNetworkItemType Type => Reference.Type;
        public string Title => _networkDefinition.DisplayName ?? string.Empty;
        public ICrossImage Icon { get; }
        /// <summary>
        /// An explicit color on the in-app definition wins; otherwise the current theme derives one
        /// from the in-app Id.
        /// </summary>
        public Color Color => _relatedInAppDefinition.Color ?? Theme.Current.GetInAppColor(_relatedInAppDefinition.Id);
        public IGroupAppNetworkItem ParentGroup { get; }

        public AppNetworkItemReference Reference { get; }

        #endregion

        #region Construction

        public ViewAppNetworkItem(
            IBackend backend,
            ICoreViewObjectFactory coreViewObjectFactory,
            IContextItemFactory contextItemFactory,
            INavigationDecisionService navigationDecisionService,
            IServerFeatureSet serverFeatureSet,
            InAppDefinition relatedInAppDefinition,
            AppNetworkViewItemDefinition networkDefinition,
            IGroupAppNetworkItem parentGroup,
            ICrossImage icon)
        {
            _backend = backend;
            _coreViewObjectFactory = coreViewObjectFactory;
            _contextItemFactory = contextItemFactory;
            _navigationDecisionService = navigationDecisionService;
            _serverFeatureSet = serverFeatureSet;
            _relatedInAppDefinition = relatedInAppDefinition;
            _networkDefinition = networkDefinition;
            ParentGroup = parentGroup;
            Icon = icon;

            // The reference is built from the view definition's Id and the parent's GroupId, so
            // parentGroup must not be null or construction throws.
            Reference = AppNetworkItemReference.CreateFromViewId(networkDefinition.Id, parentGroup.GroupId);
        }

        #endregion

        #region IAppNetworkItem implementation

        public async Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
        {
            try
            {
                // Every view entry opens the same generic table intent; the concrete content
                // travels in the exported context, not in the intent.
                var targetDestination = new IntentProperty("smartdesign.base.ShowTable");

                var contextItemToExport = await CreateViewContentContextItemAsync();
                // A missing context item would leave the table form with nothing to show, so it is
                // treated as an invalid navigation.
                if (contextItemToExport == null)
                {
                    throw new InvalidAppNetworkNavigationException();
                }

                // Tells the target form which in-app is displayed; the Id is null when no related
                // definition exists.
                var displayedInAppFormParameter = new DisplayedInAppFormParameter(_relatedInAppDefinition?.Id);

                // Local function handed to WithFormParameters, which calls it with the parameter
                // set of the new form.
                void SetFormParameters(FormParameters parameters)
                {
                    parameters.WithParameter(displayedInAppFormParameter);
                }

                return _navigationDecisionService.CreateNavigationRequest(
                    sourceForm: sourceForm,
                    intentProperty: targetDestination,
                    navigationOptions: new NavigationOptions()
                        .WithFormParameters(SetFormParameters)
                        .WithFlag(NavigationFlags.None)
                        .WithExportedContext(context => context.ExportMain(contextItemToExport)));
            }
            catch (InvalidAppNetworkNavigationException)
            {
                // Rethrown unchanged so the DisplayMessage set by the helpers reaches the caller
                // instead of being wrapped again below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as one from the factories or the navigation service, is
                // wrapped so callers only handle one exception type.
                throw new InvalidAppNetworkNavigationException(ex);
            }
        }

        #endregion

        #region Helper

        private async Task<IContextItem> CreateViewContentContextItemAsync()
        {
            var viewObject = await GetViewObjectAsync();

            // The check runs before the core view object is created, so an unsupported link-join
            // view fails early with a specific message.
            if (viewObject.ViewKind == ViewKinds.LinkJoin && !_serverFeatureSet.LinkJoinViews.IsAvailable)
            {
                throw new InvalidAppNetworkNavigationException
                {
                    DisplayMessage = Strings.CombinedListViewNotSupportedErrorMessage
                };
            }

            var coreViewObject = await _coreViewObjectFactory.CreateAsync(viewObject);
            // The context item wraps the whole view content as mass data rather than a single
            // record.
            return _contextItemFactory.CreateViewContentMassDataContextItem(coreViewObject);
        }

        private async Task<IViewObject> GetViewObjectAsync()
        {
            try
            {
                // Catches run in order, so an exception that is both offline-not-found and
                // not-found gets the offline message. Exceptions not listed here pass through and
                // are wrapped by CreateNavigationRequestAsync.
                return await _backend.GetViewObject(_networkDefinition.ViewType, _networkDefinition.ViewGuid);
            }
            catch (NoConnectionException ex)
            {
                throw new InvalidAppNetworkNavigationException(ex)
                {
                    DisplayMessage = Strings.ErrorMessageRequireInternetConnection
                };
            }
            catch (OfflineNotFoundException ex)
            {
                throw new InvalidAppNetworkNavigationException(ex)
                {
                    DisplayMessage = Strings.ErrorMessageViewNotAvailableOffline
                };
            }
            catch (NotFoundException ex)
            {
                throw new InvalidAppNetworkNavigationException(ex)
                {
                    DisplayMessage = Strings.ErrorMessageViewNotAvailable
                };
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Widget.Definition.Map;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Team;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using ResourceStrings = DorvaLin.Core.Base.Resource.Strings;
using DslObjectTypeNames = LorleRix.DomainEntity.ObjectTypeNames;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public class MapHtmlFrameViewModel : WebViewModelBase<IMapHtmlFrameDefinition>, IHtmlFrameViewModel
    {
        private readonly IBackend _backend;
        private readonly IBackendSession _backendSession;        
        private readonly IGeoLocationService _geoLocationService;
        private readonly IWindowManager _windowManager;
        private readonly IMapHtmlFrameViewModelHelper _helper;
        /// <summary>
        /// The open backend session, or null before initialization, after unload or when opening
        /// failed; its SessionId is passed on when a cluster list is opened.
        /// </summary>
        private MapViewSession _mapViewSession;
        /// <summary>
        /// Kept from initialization so GetViewSortOrder can read the primary view object later,
        /// when a map button is clicked.
        /// </summary>
        private IContext _context;
        private readonly ITeamFilterSerializer _teamFilterSerializer;
        private readonly ITeamFilterFactory _teamFilterFactory;

        public MapHtmlFrameViewModel(IBackend backend, IBackendSession backendSession, IMainThreadDispatcher mainThreadDispatcher, IGeoLocationService geoLocationService, IWindowManager windowManager, IMapHtmlFrameViewModelHelper helper, IWebViewSecurityProvider webViewSecurityProvider, ITeamFilterSerializer teamFilterSerializer, ITeamFilterFactory teamFilterFactory)
            : base(webViewSecurityProvider, mainThreadDispatcher)
        {
            _teamFilterSerializer = teamFilterSerializer;
            _teamFilterFactory = teamFilterFactory;
            _backend = backend;
            _backendSession = backendSession;            
            _geoLocationService = geoLocationService;
            _windowManager = windowManager;
            _helper = helper;
        }

        /// <summary>
        /// The as cast gives null for any other definition type, so the MapMode checks use ?. and
        /// then behave as non-proximity mode.
        /// </summary>
        private IMapHtmlFrameDefinition Definition => BaseDefinition as IMapHtmlFrameDefinition;

        /// <summary>
        /// A new command is built on each read; it is the positive action of the enable-GPS dialog.
        /// </summary>
        private ICommand OpenGeoLocationDeviceSettingsCommand => new SimpleCommand(OpenGeoLocationDeviceSettings);

        protected override async Task InitializeContentAsync(IContext context)
        {
            _context = context;
            // Closing first stops a repeated initialization from leaving the previous backend
            // session open.
            CloseMapViewSessionIfOpen();

            // An empty URL is set when opening the session throws a BackendException or no REST
            // v3.0 session exists.
            SetUrl(await GetMapUrl(_context));
        }

        private async Task<string> GetMapUrl(IContext context)
        {
            var parameters = await GetMapViewSessionParameters(context);

            try
            {
                _mapViewSession = await _backend.InitializeMapViewSession(parameters);

                // The session URL is relative, so it is composed under "v3.0/" on the REST
                // session's base address.
                if (_backendSession.TryGetRestSession(RestApi.V30, out var restSession))
                    return restSession.ComposeUri("v3.0/" + _mapViewSession.Url).AbsoluteUri;
            }
            catch (BackendException)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        public override void OnUnload()
        {
            // The session is closed and location tracking stopped before the base unload runs.
            CloseMapViewSessionIfOpen();
            StopGeoLocationServiceIfRunnning();

            base.OnUnload();
        }

        private async Task<MapViewSessionParameters> GetMapViewSessionParameters(IContext context)
        {
            ViewObjectContextItem viewObject;
            // Without a primary view object, TableName and ViewGuid are sent as null.
            if (!context.TryGetPrimary(out viewObject))
                viewObject = null;

            GeoLocation geoLocation = null;
            // The position is only requested in proximity mode, and the request may show the
            // enable-GPS dialog.
            if (Definition?.MapMode == MapMode.PROXIMITY)
                geoLocation = await GetGeoLocation();

            return new MapViewSessionParameters
            {
                TableName = viewObject?.ObjectTypeName,
                ViewGuid = viewObject?.ViewGuid.ToString(),
                ControlPanelVisible = true,
                GeoDataSearchCenter = geoLocation == null
                    ? null
                    : new GeoDataSearchCenter(geoLocation.Latitude, geoLocation.Longitude),
                AutohideSearchCenter = geoLocation == null,
                SqlWhereString = GetSqlAreaConstraint(geoLocation),
                TeamFilter = CreateTeamFilterString()
            };
        }

        private string GetSqlAreaConstraint(GeoLocation location)
        {
            // The area constraint applies only in PROXIMITY (device position) mode with a known position;
            // otherwise null is returned and no area filter is sent.
            if (Definition?.MapMode == MapMode.PROXIMITY && location != null)
            {
                var kmToLat = 0.0047088369172814315;
                Func<double, double> rad2deg = angle => angle * (180 / Math.PI);
                Func<double, double> deg2rad = angle => Math.PI * angle / 180;
                // Latitude bounds are the position plus or minus rad2deg(kmToLat) degrees. The
                // longitude half-width is rad2deg(asin(kmToLat)) divided by cos(latitude), so it
                // widens away from the equator; at latitude 60, where cos is 0.5, the longitude
                // span is twice its equator value.
                var maxlat = location.Latitude + rad2deg(kmToLat);
                var minlat = location.Latitude - rad2deg(kmToLat);
                var maxlon = location.Longitude + rad2deg(Math.Asin(kmToLat) / Math.Cos(deg2rad(location.Latitude)));
                var minlon = location.Longitude - rad2deg(Math.Asin(kmToLat) / Math.Cos(deg2rad(location.Latitude)));

                // The invariant culture and G15 keep a decimal point rather than a comma and
                // enough digits for the backend SQL text.
                return string.Format(CultureInfo.InvariantCulture,
                    "(GWLATITUDE Between {0:G15} And {1:G15} And GWLONGITUDE Between {2:G15} And {3:G15})",
                    minlat, maxlat, minlon, maxlon);
            }

            return null;
        }

        private void CloseMapViewSessionIfOpen()
        {
            // The close runs without being awaited, and the field is cleared right away whatever
            // its outcome.
            if (_mapViewSession != null)
                _backend.CloseMapViewSession(_mapViewSession).Forget();
            _mapViewSession = null;
        }

        private async Task<GeoLocation> GetGeoLocation()
        {
            // Returns the position when the service is available; otherwise it may show the dialog
            // and returns null, which turns off the area filter.
            if (await _geoLocationService.GeoLocationServiceAvailableAsync())
            {
                return await _geoLocationService.GetGeoLocation();
            }
            else
            {
                // The dialog appears only when the system does not handle the GPS permission
                // prompt itself.
                if (!_geoLocationService.AskUserForGpsPermissionIsHandledBySystem)
                    await ShowEnableGpsDialog();
            }

            return null;
        }

        private void OpenGeoLocationDeviceSettings()
        {
            _geoLocationService.OpenGeoLocationDeviceSettings();
        }

        private async Task ShowEnableGpsDialog()
        {
            // The flag lives on the geolocation service and is set after the dialog closes, so the
            // user is asked once.
            if (!_geoLocationService.AlreadyAskedUserToEnableGps)
            {
                var dialog = DialogBuilder
                    .CreateDialog(ResourceStrings.Strings.ErrorTitle, ResourceStrings.Strings.OpenGeoLocationSettingsDialog)
                    .WithPositiveAction(ResourceStrings.Strings.DialogYesButtonText, OpenGeoLocationDeviceSettingsCommand)
                    .WithNegativeAction(ResourceStrings.Strings.DialogNoButtonText)
                    .Build();

                await _windowManager.ShowDialogAsync(dialog);
                _geoLocationService.AlreadyAskedUserToEnableGps = true;
            }
        }

        private void StopGeoLocationServiceIfRunnning()
        {
			_geoLocationService?.StopGeoLocationService();

		}

        private void OnButtonClicked(string url)
        {
            try
            {
                // An ArgumentException from parsing or handling the command URL is swallowed, so
                // such a click does nothing.
                ProcessButtonUrl(url);
            }
            catch (ArgumentException)
            {
            }
        }

        private void ProcessButtonUrl(string url)
        {
            var parser = new ProximitySearchUrlParser(url);
            // Command names are matched exactly, and any other command is ignored.
            switch (parser.Command)
            {
                case "FormOpen":
					_helper.HandleContactDetailOpening(parser.TableGuid, OwnerForm);
					break;
                case "ListCluster":
	                var viewSortOrder = GetViewSortOrder();
					_helper.HandleDisplayList(_mapViewSession.SessionId, parser.GeoTitleId, parser.ClusterCategory, OwnerForm, viewSortOrder);
	                break;
                case "FormMap":
					_helper.HandleDirectionsOpeningAsync(parser.TableGuid);
	                break;
            }
        }

        private string GetViewSortOrder()
        {
			ViewObjectContextItem viewObject;
	        // Returns null when there is no primary view object or it has no sort order.
	        if (_context.TryGetPrimary(out viewObject))
	        {
		        if (viewObject?.SortOrder != null)
				{
			        // Orderings Name ascending and City descending give "Name ASC,City DESC".
			        return string.Join(",", CreateSortOrderString(viewObject.SortOrder));
				}
			}

			return null;
        }

        private IEnumerable<string> CreateSortOrderString(IReadOnlyList<IQueryOrdering> queryOrderings)
        {
	        if (queryOrderings == null)
		        yield break;

	        foreach (var queryOrder in queryOrderings)
	        {
		        // Every direction other than Descending is written as ASC.
		        var sortDirection = queryOrder.Direction == SortOrderDirection.Descending ? "DESC" : "ASC";
				yield return $"{queryOrder.Field} {sortDirection}";
	        }
        }

        private string CreateTeamFilterString()
        {
            // Builds a filter for all accessible addresses; an empty serialization becomes null,
            // so no team filter is sent.
            var teamFilter = _teamFilterFactory.CreateAllAccessible(DslObjectTypeNames.Address);
            var teamFilterStr = _teamFilterSerializer.Serialize(teamFilter);
            return string.IsNullOrEmpty(teamFilterStr) ? null : teamFilterStr;
        }        

        private bool OnInterceptUrl(Uri uri)
        {
            // The prefix check ignores case; only command URLs are handled, and true is returned
            // after they are handled.
            if (uri != null &&
                uri.AbsoluteUri.StartsWith("GW:///Command", StringComparison.OrdinalIgnoreCase))
            {
                OnButtonClicked(uri.AbsoluteUri);
                return true;
            }

            return false;
        }

        public bool JavaScriptEnabled => true;
        /// <summary>
        /// A new interceptor wrapping OnInterceptUrl is created on each read.
        /// </summary>
        public WebViewUrlInterceptor UrlInterceptor => new WebViewUrlInterceptor(OnInterceptUrl);
    }
}

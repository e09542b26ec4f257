/*
 * Drives a web-view map by loading an HTML page from an embedded resource and then sending it
 * JavaScript call strings for markers, popups, a pin and a proximity-search circle, while the page
 * reports back through the exposed commands (map loaded, bounds changed, marker or map tapped,
 * slider moved, buttons pressed). Marker data comes from a backend map session: the session id is
 * opened once per view, each bounds update may refetch the points for that area, and the selected
 * marker is tracked by its short tile id across refetches. Whenever selection or proximity search
 * changes, UpdateList asks the backend for matching address ids and rebinds the list context item
 * to a paged address query filtered to those ids. Popup style follows the display class, attached
 * on small displays and floating otherwise, and a change of style forces the next map update to
 * redraw all markers.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Map;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Web;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    /// <summary>
    /// The HTML page does all drawing; every visual change is a JavaScript string sent through
    /// ExecuteJavaScript, which drops the call while Content is still null.
    /// </summary>
    public class MapViewModel : WebViewModelBase<IMapDefinition>, IHtmlFrameViewModel, IMapViewModel
    {
        private static readonly ILogger Logger = LogManager.Get<MapViewModel>();

        private readonly IBackend _backend;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IMapPopupContentProvider _mapPopupContentProvider;
        private readonly INavigationHelper _navigationHelper;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly IGeoLocationService _geoLocationService;
        private readonly IFeatureSet _featureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        /// <summary>
        /// One instance is reused for every change-anchor dialog; its Address is cleared and its
        /// country preselected before each showing.
        /// </summary>
        private readonly StartingPointViewModel _startingPointViewModel;
        private readonly ISession _session;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Backend map session id, passed to every contacts query; set once in
        /// InitializeContentAsync or, if still null, from the last loaded point list in UpdateMap.
        /// </summary>
        private string _sessionId;

        /// <summary>
        /// Points for the current bounds, replaced on each reload; after UpdateGeoSessionDataList
        /// it is at least an empty list, so later code can enumerate it.
        /// </summary>
        private GeoSessionDataList _geoSessionDataList;

        /// <summary>
        /// Last bounds reported by the page; compared with new bounds to detect a zoom change and
        /// reused to restore the view when the page loads again.
        /// </summary>
        private MapBounds _currentMapBounds;
        private MapsPopupStyle _mapsPopupStyle;
        /// <summary>
        /// Set by OnDisplayClassChanged and cleared at the end of UpdateMap, so exactly one map
        /// update after a style switch redraws markers even at the same zoom.
        /// </summary>
        private bool _popupStyleChanged;
        /// <summary>
        /// Address picked from the list through SelectRecord; drawn as the marker with id PIN and
        /// cleared by DeselectAllMarkers and ClearFilter.
        /// </summary>
        private ICoreDataObject _pinItem;
        /// <summary>
        /// Short tile id of the selected point; it outlives a refetch so RestoreMarkerSelectedState
        /// can reapply the flag to the new point object with the same id.
        /// </summary>
        private string _selectedMarkerId;

        private const int INITIAL_ZOOM_LEVEL = 5;
        private const string PIN_TILE_ID = "PIN";
        /// <summary>
        /// Radius bounds are in kilometres; the slider is limited to 1..300, and the radius returns
        /// to 30 when proximity search is deactivated from the dialog.
        /// </summary>
        private const int PROXIMITY_SEARCH_DEFAULT_RADIUS_KM = 30;
        private const int PROXIMITY_SEARCH_MIN_RADIUS_KM = 1;
        private const int PROXIMITY_SEARCH_MAX_RADIUS_KM = 300;
        /// <summary>
        /// Reported accuracy above this many metres triggers a warning, but the search still runs
        /// with that location.
        /// </summary>
        private const int INACCURATE_LOCATION_METERS = 100;
        private bool _proximitySearchEnabled;
        /// <summary>
        /// Mirrors the visibility last sent by SetProximitySearchDialogVisibility; Hide and Toggle
        /// read it to decide what to send.
        /// </summary>
        private bool _proximitySearchDialogShown;
        private GeoLocation _currentGeoLocation;
        /// <summary>
        /// Set when the list is hidden on a small display, so the next map update at the same zoom
        /// redraws the circle.
        /// </summary>
        private bool _needToUpdateProximitySearchCircle;
        /// <summary>
        /// Blocks a second button press while the first is still running; reset in finally blocks
        /// and whenever the dialog visibility is set.
        /// </summary>
        private bool _proximitySearchButtonClickable = true;

        private int _radius = PROXIMITY_SEARCH_DEFAULT_RADIUS_KM;

        /// <summary>
        /// Ids currently shown in the list; starts empty so NumberOfContactsInList reads 0 before
        /// the first load.
        /// </summary>
        private IReadOnlyCollection<GUID> _addressListGuids = Array.Empty<GUID>();

        /// <summary>
        /// One query object serves every page load: the team filter is fixed in the constructor,
        /// the order comes from the view context and Filter is replaced on each list update.
        /// </summary>
        private readonly Query _addressListQuery;

        /// <summary>
        /// Fallback country for the change-anchor dialog; replaced by the session owner's
        /// preference in Initialize and by the country chosen in each dialog.
        /// </summary>
        private string _countryCode = "DE";
        private string _mapHtmlText;

        public bool JavaScriptEnabled => true;

        public WebViewUrlInterceptor UrlInterceptor => null;

        public event EventHandler ContactsListFilteredChanged;

        /// <summary>
        /// Hides the base class event of the same name; only SetPopupVisibility raises this one,
        /// and only for attached popups being opened.
        /// </summary>
        public new event EventHandler PopupOpened;

        public event EventHandler<MapMarkerTappedEventArgs> MarkerTapped;

        public event EventHandler<MapPopupStateEventArgs> OnPopupStateChanged;

        public event EventHandler<bool> ProximitySearchDialogVisibilityChanged;

        public event EventHandler<bool> ProximitySearchEnabled;

        /// <summary>
        /// Smallest Count among all points, or 0 with no points; AddMarker sends it with the
        /// maximum, e.g. counts 2, 5 and 40 give min 2 and max 40 for every marker.
        /// </summary>
        private int MinValueOfItemsInAllMarkers
        {
            get
            {
                if (_geoSessionDataList == null ||
                    !_geoSessionDataList.Any())
                {
                    return 0;
                }

                return _geoSessionDataList.Min(m => m.Count);
            }
        }

        private int MaxValueOfItemsInAllMarkers
        {
            get
            {
                if (_geoSessionDataList == null ||
                    !_geoSessionDataList.Any())
                {
                    return 0;
                }

                return _geoSessionDataList.Max(m => m.Count);
            }
        }

        /// <summary>
        /// True once any point is selected; false when no points are loaded.
        /// </summary>
        public virtual bool IsContactsListFiltered => _geoSessionDataList?.Any(d => d.Selected) ?? false;

        public int NumberOfContactsInList => _addressListGuids?.Count ?? 0;

        /// <summary>
        /// Relies on DisplayClass values being ordered by size; with no window manager it returns
        /// false, which makes IsOnSmallDisplayClass true.
        /// </summary>
        private bool IsOnLargerThanSmallDisplayClass
        {
            get
            {
                IWindowManager windowManager = _windowManager;
                if (windowManager == null)
                {
                    return false;
                }
                return windowManager.CurrentDisplayClass > DisplayClass.Small;
            }
        }

        private bool IsOnSmallDisplayClass => !IsOnLargerThanSmallDisplayClass;

        private ICommand OpenGeoLocationDeviceSettingsCommand => new SimpleCommand(OpenGeoLocationDeviceSettings);

        public string MapHtmlText
        {
            get => _mapHtmlText;
            set
            {
                _mapHtmlText = value;
                OnPropertyChanged("MapHtmlText");
            }
        }

        /// <summary>
        /// Each command property builds a new command object on every read, each bound to one
        /// private handler below.
        /// </summary>
        public IAsyncCommand OnMapLoadedCommand => new AsyncCommand(OnMapLoaded);

        public IAsyncCommand<MapBounds> OnRequestMapUpdateCommand => new AsyncCommand<MapBounds>(RequestMapUpdate);

        public IAsyncCommand<int> OnProximitySearchRadiusChangeCommand => new AsyncCommand<int>(OnProximitySearchRadiusChange);

        public IAsyncCommand<string> OnMarkerTappedCommand => new AsyncCommand<string>(OnMarkerTapped);

        public IAsyncCommand<string> OnMapTappedCommand => new AsyncCommand<string>(OnMapTapped);

        public IAsyncCommand<string> OnContactLinkTappedCommand => new AsyncCommand<string>(OnContactLinkTapped);

        public ICommand OnPopupClosedCommand => new SimpleCommand(OnPopupClosed);

        public IAsyncCommand OnProximitySearchButtonPressedCommand => new AsyncCommand(OnProximitySearchButtonPressed);

        public IAsyncCommand OnProximitySearchDeactivateButtonPressedCommand => new AsyncCommand(OnProximitySearchDeactivateButtonPressed);

        public ICommand OnProximitySearchChangeAnchorButtonPressedCommand => new SimpleCommand(OnProximitySearchChangeAnchorButtonPressed);

        public ICommand OnProximitySearchChangeAnchorSearchResultCommand => new SimpleCommand<ChangeAnchorSearchResult>(OnProximitySearchChangeAnchorSearchResult);


        private bool ListVisible { get; set; }

        private bool IsPopupOpened { get; set; }

        /// <summary>
        /// An open popup is shown unless the list covers the map on a small display; e.g. popup
        /// open and list visible gives false on a small display and true on a larger one.
        /// </summary>
        private bool IsPopupVisible => IsPopupOpened && (!ListVisible || IsOnLargerThanSmallDisplayClass);

        /// <summary>
        /// Must be assigned before the first UpdateList, since UpdateListWithGuidList calls it
        /// directly to swap data sources and reload.
        /// </summary>
        public ICustomMassDataContextItem ListContextItem { get; set; }


        /// <summary>
        /// The initial popup style is chosen from the display class at construction; later changes
        /// arrive through OnDisplayClassChanged.
        /// </summary>
        public MapViewModel(IBackend backend,
                            IMainThreadDispatcher mainThreadDispatcher,
                            IWindowManager windowManager,
                            IWebViewSecurityProvider webViewSecurityProvider,
                            IDataObjectRepository dataObjectRepository,
                            IMapPopupContentProvider mapPopupContentProvider,
                            INavigationHelper navigationHelper,
                            IGeneralExceptionHandler generalExceptionHandler,
                            ITeamFilterFactory teamFilterFactory,
                            IGeoLocationService geoLocationService,
                            IFeatureSet featureSet,
                            IDeviceInfoProvider deviceInfoProvider,
                            ICrossDispatcher crossDispatcher,
                            IPopupViewModelFactory popupViewModelFactory,
                            StartingPointViewModel startingPointViewModel,
                            ISession session,
                            IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(webViewSecurityProvider, mainThreadDispatcher)
        {
            _backend = backend;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _mapPopupContentProvider = mapPopupContentProvider;
            _navigationHelper = navigationHelper;
            _generalExceptionHandler = generalExceptionHandler;
            _geoLocationService = geoLocationService;
            _featureSet = featureSet;
            _deviceInfoProvider = deviceInfoProvider;
            _crossDispatcher = crossDispatcher;
            _popupViewModelFactory = popupViewModelFactory;
            _startingPointViewModel = startingPointViewModel;
            _session = session;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _mapsPopupStyle = IsOnSmallDisplayClass ? MapsPopupStyle.Attached : MapsPopupStyle.Floating;

            // Team filter covering every accessible address; the id filter added later narrows
            // this set, it never widens it.
            _addressListQuery = new Query()
            {
                TeamFilter = teamFilterFactory.CreateAllAccessible(ObjectTypeNames.Address)
            };
        }

        public override void Initialize()
        {
            base.Initialize();

            // Falls back to the same default country as the field when the owner has no
            // preference.
            _countryCode = _session.Owner.PreferredCountry ?? "DE";
        }

        /// <summary>
        /// Clears any selection and closes the dialog; the list is only reloaded when a marker had
        /// been selected, so taps on an unselected map cost no backend call.
        /// </summary>
        private async Task OnMapTapped(string arg)
        {
            // Captured first because DeselectAllMarkers clears _selectedMarkerId.
            var selectedMarkerExisting = _selectedMarkerId != null;
            await DeselectAllMarkers();

            await HideProximitySearchDialog();

            if (selectedMarkerExisting)
            {
                await UpdateList(null);
            }
        }

        /// <summary>
        /// Public reset of the selection: the marker is redrawn unselected and UpdateList gets that
        /// now unselected point, so it falls through to the proximity or full list.
        /// </summary>
        public virtual async Task ClearFilter()
        {
            GeoSessionDataPoint member = GetSelectedMarker();
            if (member != null)
            {
                SetMarkerSelectedState(member, false);
                await UpdateMarker(member);
            }

            _selectedMarkerId = null;
            await UpdateList(member);

            if (_pinItem != null)
            {
                _pinItem = null;
                // Uses the same id as PIN_TILE_ID, which AddPin sends to the page.
                RemoveMarker("PIN");
            }
        }

        /// <summary>
        /// In attached style, showing the list closes popups and the dialog; on a small display,
        /// hiding the list marks the circle for redraw on the next map update.
        /// </summary>
        public Task ListVisibilityChanged(bool visible)
        {
            ListVisible = visible;
            if (visible && _mapsPopupStyle == MapsPopupStyle.Attached)
            {
                CloseAllAttachedStylePopups();
                return HideProximitySearchDialog();
            }
            if (IsOnSmallDisplayClass && !ListVisible)
            {
                _needToUpdateProximitySearchCircle = true;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the view guid from the primary context, opens the backend session only once, then
        /// loads the page HTML; without a view guid nothing happens.
        /// </summary>
        protected override async Task InitializeContentAsync(IContext context)
        {
            GUID viewGuid = null;
            if (context.TryGetPrimary(out ViewContentMassDataContextItem viewContext))
            {
                viewGuid = viewContext.ViewGuid;
                // Copies the view's sort order so the list keeps the same ordering as the view it
                // came from.
                _addressListQuery.OrderBy = viewContext.Query?.OrderBy;
            }

            if (viewGuid != null)
            {
                try
                {
                    await ExecuteWithProgressAsync(async () =>
                    {
                        if (_sessionId == null)
                        {
                            GeoSessionDataList list = await _backend.OpenInitializeMapViewSession(viewGuid);
                            _sessionId = list?.SessionId;
                        }

                        LoadMap();
                    });
                }
                catch (BackendException exception)
                {
                    Logger.Error("Error initializing map view session on open", exception);
                    _generalExceptionHandler.HandleOnAction(exception);
                }

                // A null point makes UpdateList load either the proximity result or all contacts
                // of the session.
                await UpdateList(default);
            }
        }

        /// <summary>
        /// Page-reported bounds always force a refetch, even at the same zoom.
        /// </summary>
        private Task RequestMapUpdate(MapBounds mapBounds)
        {
            return UpdateMap(mapBounds, true);
        }

        /// <summary>
        /// Applies new bounds: returns early when nothing changed, closes popups that no longer
        /// fit, drops a selection across zoom changes, refetches points, redraws all markers and
        /// restores the selected marker, pin and pending circle.
        /// </summary>
        private async Task UpdateMap(MapBounds mapBounds, bool redrawSameZoomLevel)
        {
            if (mapBounds == null)
            {
                return;
            }

            // The first bounds never count as a zoom change; e.g. previous zoom 5 and new zoom 7
            // gives true.
            var zoomLevelChanged = _currentMapBounds != null && _currentMapBounds.Zoom != mapBounds.Zoom;
            _currentMapBounds = mapBounds;

            // Reached with redrawSameZoomLevel false only from internal calls; a style switch
            // alone still passes.
            if (!redrawSameZoomLevel && !zoomLevelChanged && !_popupStyleChanged)
            {
                return;
            }

            // Attached popups are closed when the zoom changes, and also when the style has just
            // switched to floating.
            if ((zoomLevelChanged && _mapsPopupStyle == MapsPopupStyle.Attached) ||
                (_popupStyleChanged && _mapsPopupStyle == MapsPopupStyle.Floating))
            {
                CloseAllAttachedStylePopups();
            }

            if (_sessionId == null)
            {
                _sessionId = _geoSessionDataList?.SessionId;
            }

            GeoSessionDataPoint oldMember = GetSelectedMarker();
            // A selection does not carry over a zoom change; the list is reloaded with the
            // unselected point so it shows the unfiltered or proximity result.
            if (oldMember != null && zoomLevelChanged)
            {
                SetMarkerSelectedState(oldMember, false);
                await UpdateList(oldMember);
            }

            // With redraw false and same zoom this reaches the backend only if no list is loaded
            // yet; markers are then redrawn from cached points, which rebuilds popups for the new
            // style.
            await UpdateGeoSessionDataList(mapBounds, zoomLevelChanged || redrawSameZoomLevel);

            if (_geoSessionDataList != null)
            {
                ClearAllMarkers();
                await AddAllMarkers();
                await UpdateSelectedMarker(zoomLevelChanged);
            }

            if (_mapsPopupStyle == MapsPopupStyle.Attached)
            {
                if (!zoomLevelChanged)
                {
                    // At the same zoom the selected marker keeps its popup state; after a zoom
                    // change in attached style the id is dropped instead.
                    SetPopupVisibility(_selectedMarkerId, IsPopupVisible);
                }
                else
                {
                    _selectedMarkerId = null;
                }
            }

            _popupStyleChanged = false;

            // Performs the circle redraw deferred by ListVisibilityChanged, only when the zoom
            // stayed the same.
            if (_needToUpdateProximitySearchCircle && !zoomLevelChanged)
            {
                UpdateProximitySearchCircleWithPin(_currentGeoLocation);
                _needToUpdateProximitySearchCircle = false;
            }
        }

        /// <summary>
        /// Fetches points for the bounds when asked or when none are loaded; on a backend error the
        /// previous list stays, or an empty one is created if there was none.
        /// </summary>
        private async Task UpdateGeoSessionDataList(MapBounds mapBounds, bool needLoading)
        {
            try
            {
                if (needLoading || _geoSessionDataList == null)
                {
                    _geoSessionDataList = await _backend.GetContactsInArea(_sessionId,
                                                                           mapBounds.TopLeftLatitude,
                                                                           mapBounds.BottomRightLatitude,
                                                                           mapBounds.TopLeftLongitude,
                                                                           mapBounds.BottomRightLongitude,
                                                                           mapBounds.Zoom);
                }
            }
            catch (BackendException exception)
            {
                Logger.Error("Error on loading geo data", exception);
                _generalExceptionHandler.HandleOnAction(exception);
            }

            if (_geoSessionDataList == null)
            {
                _geoSessionDataList = new GeoSessionDataList();
            }
            else
            {
                // Only a fetched or kept list can contain the selected id; an empty fallback list
                // has nothing to restore.
                RestoreMarkerSelectedState();
            }
        }

        private void RestoreMarkerSelectedState()
        {
            // If the id is absent from the new points no marker is flagged, but _selectedMarkerId
            // itself is kept.
            GeoSessionDataPoint selectedMarker = GetMarkerWithId(_selectedMarkerId);
            if (selectedMarker != null)
            {
                SetMarkerSelectedState(selectedMarker, true);
            }
        }

        /// <summary>
        /// The only place that writes _selectedMarkerId: selecting stores the marker's id, and
        /// deselecting any marker clears it even if another marker held it.
        /// </summary>
        private void SetMarkerSelectedState(GeoSessionDataPoint marker, bool selected)
        {
            if (marker == null)
            {
                return;
            }

            marker.Selected = selected;
            _selectedMarkerId = selected ? marker.GeoTileIdShort : null;
        }

        private GeoSessionDataPoint GetMarkerWithId(string markerId)
        {
            if (_geoSessionDataList == null || markerId == null)
            {
                return null;
            }

            // Returns the first point whose short tile id equals the given id exactly.
            return _geoSessionDataList?.FirstOrDefault(x => x.GeoTileIdShort.Equals(markerId));
        }

        /// <summary>
        /// On first load, sets placeholder bounds and forces a fetch, then fits the view to all
        /// markers or falls back to those bounds; on later loads, redraws with the stored bounds
        /// and recentres.
        /// </summary>
        private async Task OnMapLoaded()
        {
            if (_currentMapBounds == null)
            {
                // Starting bounds before the page reports real ones; zoom comes from
                // INITIAL_ZOOM_LEVEL.
                _currentMapBounds = new MapBounds(90, -180, -90, 180, INITIAL_ZOOM_LEVEL, 49.021488864437295, 8.439463376998901);
                await UpdateMap(_currentMapBounds, true);

                if (_geoSessionDataList != null && _geoSessionDataList.Any())
                {
                    SetZoomToFitAllMarkers();
                }
                else
                {
                    SetViewToCurrentMapBounds();
                }
            }
            else
            {
                await UpdateMap(_currentMapBounds, true);
                SetViewToCurrentMapBounds();
            }

            // The proximity button, its text and any active circle are sent again because a
            // freshly loaded page holds none of them.
            if (_featureSet.ProximitySearch.IsAvailable)
            {
                UpdateProximitySearchCircleWithPin(_currentGeoLocation);
                UpdateProximitySearchButtonText();
                SetProximitySearchButtonVisibility(true);
                if (_proximitySearchEnabled)
                {
                    await RestoreProximitySearch();
                }
            }
        }

        /// <summary>
        /// Slider change: e.g. radius 50 updates the button text and circle to 50 and reloads the
        /// list with GetProximityContacts at 50 km.
        /// </summary>
        private async Task OnProximitySearchRadiusChange(int radius)
        {
            _radius = radius;
            UpdateProximitySearchButtonText();
            UpdateProximitySearchCircleWithPin(_currentGeoLocation);
            await DeselectAllMarkers();
            await UpdateList(default);
        }

        /// <summary>
        /// Tapping the pin toggles its popup; tapping a point toggles its selection, opens its
        /// popup if it holds one contact, filters the list to that tile and raises MarkerTapped.
        /// </summary>
        private async Task OnMarkerTapped(string geoTileId)
        {
            if (geoTileId == PIN_TILE_ID)
            {
                SetPopupVisibility(PIN_TILE_ID, !IsPopupOpened);
                IsPopupOpened = !IsPopupOpened;
            }
            else
            {
                GeoSessionDataPoint markerToSelectDeselect = _geoSessionDataList.FirstOrDefault(l => l.GeoTileIdShort.Equals(geoTileId));
                // Read before DeselectAllMarkers clears every flag, so tapping the selected marker
                // deselects it instead of selecting it again.
                bool wasSelected = markerToSelectDeselect?.Selected ?? false;
                await HideProximitySearchDialog();
                await DeselectAllMarkers();

                if (markerToSelectDeselect != null)
                {
                    SetMarkerSelectedState(markerToSelectDeselect, !wasSelected);
                    await UpdateMarker(markerToSelectDeselect);
                    // The point is passed after its flag is set, so a selected point filters the
                    // list to its tile and a deselected one restores the wider list.
                    await UpdateList(markerToSelectDeselect);
                    await UpdatePopupContent(markerToSelectDeselect);
                    // Carries the point's contact count and its new selected state.
                    MarkerTapped?.Invoke(this, new MapMarkerTappedEventArgs(markerToSelectDeselect.Count, markerToSelectDeselect.Selected));
                }
            }
        }

        /// <summary>
        /// Loads the full address object and navigates to it; missing connection and
        /// offline-missing data are shown as error dialogs, other exceptions propagate.
        /// </summary>
        private async Task OnContactLinkTapped(string gguid)
        {
            if (gguid == null)
            {
                return;
            }

            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var objectType))
            {
                try
                {
                    ICoreDataObject addressObject = await _dataObjectRepository.GetAsync(objectType, gguid);
                    _navigationHelper.NavigateTo(addressObject, OwnerForm);
                }
                catch (LorleRix.Backend.Exceptions.NoConnectionException)
                {
                    await ShowErrorMessage(Strings.ErrorMessageRequireInternetConnection);
                }
                catch (DorvaLin.Core.Storage.Common.Backend.Exceptions.OfflineNotFoundException)
                {
                    await ShowErrorMessage(Strings.ErrorMessageDataNotAvailableOffline);
                }
            }
        }

        /// <summary>
        /// With settable radius and an active search the button only toggles the dialog; otherwise
        /// it toggles the search, needing a network connection in either direction.
        /// </summary>
        private async Task OnProximitySearchButtonPressed()
        {
            if (!_proximitySearchButtonClickable)
            {
                return;
            }

            // Cleared here and reset either in finally or, on the dialog path, inside
            // SetProximitySearchDialogVisibility.
            _proximitySearchButtonClickable = false;

            if (_featureSet.ProximitySearchSettableRadius.IsAvailable &&
                _proximitySearchEnabled)
            {
                // show configuration dialog for proximity search
                await ToggleProximitySearchDialog();
                return;
            }

            try
            {
                if (!_deviceInfoProvider.NetworkConnectionAvailable)
                {
                    await ShowErrorMessage(Strings.ErrorMessageSearchRequiresInternetConnection);
                    return;
                }

                _proximitySearchEnabled = !_proximitySearchEnabled;
                UpdateProximitySearchButtonText();

                // Turning off removes the circle, clears selection and location, toggles the
                // dialog and reloads the full list.
                if (!_proximitySearchEnabled)
                {
                    RemoveProximitySearchCircleWithPin();
                    await DeselectAllMarkers();
                    _currentGeoLocation = null;

                    await ToggleProximitySearchDialog();
                    await UpdateList(default);
                }
                else
                {
                    await InitializeProximitySearch();
                }
            }
            finally
            {
                _proximitySearchButtonClickable = true;
            }
        }

        /// <summary>
        /// Gets the device location under the progress indicator; with a location and a network
        /// connection it warns on poor accuracy, draws the circle, shows the dialog and filters the
        /// list; otherwise the search is switched off again.
        /// </summary>
        private async Task InitializeProximitySearch()
        {
            try
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    GeoLocation geoLocation = await GetGeoLocation();
                    _currentGeoLocation = geoLocation;
                });

                if (_currentGeoLocation != null &&
                    _deviceInfoProvider.NetworkConnectionAvailable)
                {
                    await HandleInaccurateLocation(_currentGeoLocation);

                    // Listeners get the enabled event only when the radius cannot be set; with a
                    // settable radius the page dialog takes its place.
                    if (!_featureSet.ProximitySearchSettableRadius.IsAvailable)
                    {
                        ProximitySearchEnabled?.Invoke(this, _proximitySearchEnabled);
                    }

                    await DeselectAllMarkers();
                    ShowProximitySearchCircleWithPin(_currentGeoLocation);
                    SetupProximitySearchDialog();
                    await ToggleProximitySearchDialog();
                    await UpdateList(default);
                }
                else
                {
                    _proximitySearchEnabled = false;
                    UpdateProximitySearchButtonText();
                }
            }
            finally
            {
                _proximitySearchButtonClickable = true;
            }
        }

        /// <summary>
        /// Re-creates an active search after the page reloads: raises the event again, resends the
        /// dialog labels and restores the dialog's previous visibility.
        /// </summary>
        private async Task RestoreProximitySearch()
        {
            ProximitySearchEnabled?.Invoke(this, _proximitySearchEnabled);
            SetupProximitySearchDialog();
            await SetProximitySearchDialogVisibility(_proximitySearchDialogShown);
        }

        /// <summary>
        /// Exit button in the dialog: turns the search off, resets the radius to the default,
        /// removes the circle, reloads the full list and stops the location service.
        /// </summary>
        private async Task OnProximitySearchDeactivateButtonPressed()
        {
            _proximitySearchEnabled = false;
            await ToggleProximitySearchDialog();

            _radius = PROXIMITY_SEARCH_DEFAULT_RADIUS_KM;
            RemoveProximitySearchCircleWithPin();
            UpdateProximitySearchButtonText();
            _currentGeoLocation = null;

            await UpdateList(default);
            StopGeoLocationServiceIfRunnning();
        }

        /// <summary>
        /// Opens a dialog with the starting-point form; the OK button hands the form to
        /// ProximitySearchChangeAnchor and the close button just dismisses it.
        /// </summary>
        private void OnProximitySearchChangeAnchorButtonPressed()
        {
            _startingPointViewModel.Address = string.Empty;
            _startingPointViewModel.SelectCountry(_countryCode);
            var okButton = new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, 
                () => ProximitySearchChangeAnchor(_startingPointViewModel));
            DialogPopupButton[] buttons = new DialogPopupButton[] { okButton, new DialogPopupCloseButton() };

            PopupViewModel popupViewModel = _popupViewModelFactory.CreateFromWidget(_startingPointViewModel,
                                                                                    contentWidgetDefinition: null,
                                                                                    Strings.ProximitySearchSetStartingPointButtonText,
                                                                                    buttons,
                                                                                    context: null,
                                                                                    backgroundColor: null,
                                                                                    PopupStyle.Dialog);
            _windowManager.ShowPopup(popupViewModel);
        }

        /// <summary>
        /// Keeps the chosen country for the next dialog and asks the page to look up coordinates
        /// for the country and address, both escaped for a double-quoted literal.
        /// </summary>
        private void ProximitySearchChangeAnchor(StartingPointViewModel viewModel)
        {
            _countryCode = viewModel.CountryCode;
            ExecuteJavaScript("getGeoLocationForAddress(\"" + EscapeJavaScriptString(viewModel.CountryCode) + "\",\"" + EscapeJavaScriptString(viewModel.Address) + "\")");
        }

        /// <summary>
        /// Escapes a value for a quoted JavaScript string; backslashes go first so later escapes
        /// are not doubled, e.g. a"b becomes a\"b, and U+2028/U+2029 are escaped because they end a
        /// line in JavaScript source. Null gives null, which concatenates as an empty string.
        /// </summary>
        private static string EscapeJavaScriptString(string value)
        {
            return value?.Replace("\\", "\\\\")
                         .Replace("\"", "\\\"")
                         .Replace("'", "\\'")
                         .Replace("\r", "\\r")
                         .Replace("\n", "\\n")
                         .Replace("\u2028", "\\u2028")
                         .Replace("\u2029", "\\u2029");
        }

        /// <summary>
        /// Without a result only a notification is shown; with one, the anchor moves to the found
        /// coordinates, with no accuracy value.
        /// </summary>
        private void OnProximitySearchChangeAnchorSearchResult(ChangeAnchorSearchResult changeAnchorSearchResult)
        {
            if (!changeAnchorSearchResult.HasSearchResult)
            {
                ShowLocationNotFoundNotification();
            }
            else
            {
                _currentGeoLocation = new GeoLocation()
                {
                    Latitude = changeAnchorSearchResult.Latitude,
                    Longitude = changeAnchorSearchResult.Longitude
                };

                UpdateProximitySearchCircleWithPin(_currentGeoLocation);

                // The command handler is synchronous, so hiding the dialog and reloading the list
                // run on the cross dispatcher without being awaited.
                _crossDispatcher.ExecuteAndForget(async () =>
                {
                    await HideProximitySearchDialog();
                    await UpdateList(default);
                });
            }
        }

        private void ShowLocationNotFoundNotification()
        {
            NotificationViewModel viewModel = new NotificationViewModel(Strings.ProximitySearchAddressNotFoundMessageText, "notification_icon_hint");
            _windowManager.ShowNotification(viewModel);
        }

        /// <summary>
        /// e.g. accuracy 150 shows the warning and 100 does not.
        /// </summary>
        private async Task HandleInaccurateLocation(GeoLocation geoLocation)
        {
            if (geoLocation.Accuracy > INACCURATE_LOCATION_METERS)
            {
                await ShowErrorMessage(Strings.ProximitySearchLocationInaccurateWarning);
            }
        }

        /// <summary>
        /// Switches the search off and resets the button text before showing a generic error.
        /// </summary>
        private async Task HandleNoLocation()
        {
            _proximitySearchEnabled = false;
            UpdateProximitySearchButtonText();
            await ShowErrorMessage(Strings.ErrorMessageUnknownError);
        }

        private void UpdateProximitySearchButtonText()
        {
            // Active text is formatted with the radius in km; inactive text is a fixed label.
            string buttonText = _proximitySearchEnabled ? string.Format(Strings.ProximitySearchActiveButtonText, _radius) : Strings.ProximitySearchButtonText;
            SetProximitySearchButtonText(buttonText);
        }

        /// <summary>
        /// Yes opens the device location settings through OpenGeoLocationDeviceSettingsCommand; No
        /// just closes.
        /// </summary>
        private async Task ShowEnableGpsDialog()
        {
            DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.OpenGeoLocationSettingsDialog)
                .WithPositiveAction(Strings.DialogYesButtonText, OpenGeoLocationDeviceSettingsCommand)
                .WithNegativeAction(Strings.DialogNoButtonText)
                .Build();
            await _windowManager.ShowDialogAsync(dialog);
        }

        private async Task ShowErrorMessage(string message)
        {
            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, message);
        }

        /// <summary>
        /// Unselects and redraws every selected point, then drops the pin and removes its marker
        /// from the page.
        /// </summary>
        private async Task DeselectAllMarkers()
        {
            if (_geoSessionDataList == null)
            {
                return;
            }

            foreach (GeoSessionDataPoint item in _geoSessionDataList)
            {
                if (item.Selected)
                {
                    SetMarkerSelectedState(item, false);
                    await UpdateMarker(item);
                }
            }

            _pinItem = null;
            UpdatePin();
        }

        /// <summary>
        /// Redraws one point by removing and re-adding it so its selected look is current; its
        /// popup counts as open only for a selected single-contact point, never for clusters.
        /// </summary>
        private async Task UpdateMarker(GeoSessionDataPoint geoSessionData)
        {
            if (geoSessionData == null)
            {
                return;
            }

            RemoveMarker(geoSessionData.GeoTileIdShort);
            await AddMarker(geoSessionData);
            IsPopupOpened = geoSessionData.Count == 1 && geoSessionData.Selected;
            SetPopupVisibility(geoSessionData.GeoTileIdShort, IsPopupVisible);
        }

        /// <summary>
        /// Only removes the pin marker; it is drawn again by AddAllMarkers or UpdateSelectedMarker
        /// while _pinItem is set.
        /// </summary>
        private void UpdatePin()
        {
            RemoveMarker(PIN_TILE_ID);
        }

        /// <summary>
        /// Called when the page closes a popup, so later visibility checks treat it as closed.
        /// </summary>
        private void OnPopupClosed()
        {
            IsPopupOpened = false;
        }

        private void InvokePopupOpenedEvent(bool opened)
        {
            OnPopupStateChanged?.Invoke(this, new MapPopupStateEventArgs(opened));
        }

        /// <summary>
        /// Reads Map.html from the containing assembly's resources; a missing resource leaves the
        /// HTML null. The setter notifies the bound web view.
        /// </summary>
        private void LoadMap()
        {
            Stream stream = AssemblyExtensions.GetContainingAssembly(this).ReadResourceStream("Widget.Map", "Map.html");
            MapHtmlText = stream?.AsString();
        }

        /// <summary>
        /// Sends one point to the page as addMarker(longitude, latitude, count, min, max, popup,
        /// selected, id, style), after making sure its popup HTML is cached.
        /// </summary>
        private async Task AddMarker(GeoSessionDataPoint geoSessionData)
        {
            if (geoSessionData == null)
            {
                return;
            }

            // A period separator keeps the numbers valid JavaScript under any culture; G15 keeps
            // up to 15 significant digits, e.g. 8.43946337699 stays as written.
            var numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            string selected = geoSessionData.Selected ? "true" : "false";

            var popupStyle = GetPopupStyleAsString();

            await SetPopupContentForMarker(geoSessionData);

            ExecuteJavaScriptOnMainThread("addMarker(" + geoSessionData.Longitude.ToString("G15", numberFormatInfo) +
                                          ", " + geoSessionData.Latitude.ToString("G15", numberFormatInfo) +
                                          ", " + string.Format("\"{0}\", \"{1}\", ", geoSessionData.Count, MinValueOfItemsInAllMarkers) +
                                          string.Format("\"{0}\", ", MaxValueOfItemsInAllMarkers) +
                                          "\"" + EscapeJavaScriptString(geoSessionData.PopupContent) + "\"" +
                                          ", \"" + selected + "\"" +
                                          ", \"" + EscapeJavaScriptString(geoSessionData.GeoTileIdShort) + "\"" +
                                          ", \"" + popupStyle + "\")");
        }

        /// <summary>
        /// Marshals the call onto the main thread, where ExecuteJavaScript hands it on to the cross
        /// dispatcher.
        /// </summary>
        private void ExecuteJavaScriptOnMainThread(string javaScript)
        {
            MainThreadDispatcher.Invoke(() => ExecuteJavaScript(javaScript));
        }

        /// <summary>
        /// Silently does nothing before the web view content exists; the script runs
        /// fire-and-forget, so its result and errors are not seen here.
        /// </summary>
        private void ExecuteJavaScript(string javaScript)
        {
            if (Content == null)
            {
                return;
            }

            _crossDispatcher.ExecuteAndForget(() => Content.ExecuteJavaScript(javaScript));
        }

        private void RemoveMarker(string markerId)
        {
            ExecuteJavaScriptOnMainThread("removeMarker(\"" + EscapeJavaScriptString(markerId) + "\")");
        }

        /// <summary>
        /// Opens or closes one popup in the page; a null id is ignored, OnPopupStateChanged fires
        /// on every call and opening a popup also hides the proximity dialog.
        /// </summary>
        private void SetPopupVisibility(string markerId, bool visibile)
        {
            if (markerId == null)
            {
                return;
            }

            InvokePopupOpenedEvent(visibile);
            var popupStyleString = _mapsPopupStyle == MapsPopupStyle.Attached
                                                    ? "popupStyleAttached"
                                                    : "popupStyleFloating";

            // Attached popups share space with the list, so only they raise PopupOpened.
            if (_mapsPopupStyle == MapsPopupStyle.Attached &
                visibile)
            {
                PopupOpened?.Invoke(this, EventArgs.Empty);
            }

            MainThreadDispatcher.Invoke(async () =>
            {
                if (visibile)
                {
                    ExecuteJavaScript("openPopup(\"" + EscapeJavaScriptString(markerId) + "\", \"" + popupStyleString + "\")");
                    await HideProximitySearchDialog();
                }
                else
                {
                    ExecuteJavaScript("closePopup(\"" + EscapeJavaScriptString(markerId) + "\", \"" + popupStyleString + "\")");
                }
            });
        }

        private void ClearAllMarkers()
        {
            ExecuteJavaScriptOnMainThread("clearAllMarkers()");
        }

        private void CloseAllAttachedStylePopups()
        {
            ExecuteJavaScriptOnMainThread("closeAllAttachedStylePopups()");
        }

        private void SetZoomToFitAllMarkers()
        {
            ExecuteJavaScriptOnMainThread("setZoomToFitAllMarkers()");
        }

        /// <summary>
        /// Popup HTML is cached on the point and rebuilt only when missing or built for the other
        /// style; clusters get null, so they are checked again on each draw.
        /// </summary>
        private async Task SetPopupContentForMarker(GeoSessionDataPoint geoSessionData)
        {
            if (geoSessionData.PopupContent != null &&
                geoSessionData.MapsPopupStyle == _mapsPopupStyle)
            {
                return;
            }

            var popupContent = await GetPopupContent(geoSessionData);
            geoSessionData.PopupContent = popupContent;
            geoSessionData.MapsPopupStyle = _mapsPopupStyle;
        }

        /// <summary>
        /// Adds every point, then the pin on top if one is set.
        /// </summary>
        private async Task AddAllMarkers()
        {
            if (_geoSessionDataList != null)
            {
                foreach (GeoSessionDataPoint geoSessionData in _geoSessionDataList)
                {
                    await AddMarker(geoSessionData);
                }
            }
            if (_pinItem != null)
            {
                await AddPin(_pinItem);
            }
        }

        /// <summary>
        /// Builds popup HTML only for a single-contact point with an address guid, using any
        /// contact image cached earlier; other points get null.
        /// </summary>
        private async Task<string> GetPopupContent(GeoSessionDataPoint geoSessionData)
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var objectType) &&
                geoSessionData?.AddressGuid != null &&
                geoSessionData.Count == 1)
            {
                var addressObject = await _dataObjectRepository.GetAsync(objectType, geoSessionData.AddressGuid);
                return _mapPopupContentProvider.GetPopupFromDataObject(addressObject, _mapsPopupStyle, geoSessionData.PopupContactImage);
            }

            return null;
        }

        /// <summary>
        /// On the first tap of a single-contact point, downloads the contact image, rebuilds the
        /// popup with it and swaps the content in the page using the style-specific function; once
        /// an image is cached it does nothing.
        /// </summary>
        private async Task UpdatePopupContent(GeoSessionDataPoint geoSessionData)
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var objectType) &&
                (geoSessionData?.AddressGuid != null) && geoSessionData.Count == 1 &&
                (geoSessionData.PopupContactImage == null))
            {
                var addressObject = await _dataObjectRepository.GetAsync(objectType, geoSessionData.AddressGuid);
                var contactImage = await _mapPopupContentProvider.DownloadContactImage(addressObject);
                geoSessionData.PopupContactImage = contactImage;
                var popupContent = _mapPopupContentProvider.GetPopupFromDataObject(addressObject, _mapsPopupStyle, contactImage);
                geoSessionData.PopupContent = popupContent;
                if (_mapsPopupStyle == MapsPopupStyle.Floating)
                {
                    ExecuteJavaScriptOnMainThread("updateFloatingStylePopupContent(\"" + EscapeJavaScriptString(geoSessionData.GeoTileIdShort) + "\", \"" + EscapeJavaScriptString(popupContent) + "\")");
                }
                else
                {
                    ExecuteJavaScriptOnMainThread("updateAttachedStylePopupContent(\"" + EscapeJavaScriptString(geoSessionData.GeoTileIdShort) + "\", \"" + EscapeJavaScriptString(popupContent) + "\")");
                }
            }
        }

        /// <summary>
        /// Centres the page on the stored bounds' centre and zoom, with the zoom sent as a quoted
        /// string.
        /// </summary>
        private void SetViewToCurrentMapBounds()
        {
            var numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";

            ExecuteJavaScriptOnMainThread("setView(" + _currentMapBounds.CenterLatitude.ToString("G15",numberFormatInfo) +
                                          ", " + _currentMapBounds.CenterLongitude.ToString("G15",numberFormatInfo) +
                                          ", " + string.Format("\"{0}\"", _currentMapBounds.Zoom) + ")");
        }

        /// <summary>
        /// Returns the address ids in one tile; UpdateList passes "all" to get every contact in the
        /// session. Null ids are skipped, and a backend error yields an empty sequence, which
        /// empties the list.
        /// </summary>
        private async Task<IEnumerable<GUID>> GetContactGuidsInGeoTile(string geoTileId)
        {
            try
            {
                ContactsInGeoTileList contactsInGeoTileList = await _backend.GetContactsInGeoTile(_sessionId, geoTileId);
                return contactsInGeoTileList.Select(contact => contact.AddressGuid)
                    .Where(addressGuid => addressGuid != null);
            }
            catch (BackendException exception)
            {
                Logger.Error("Error loading contacts in geo tile", exception);
                _generalExceptionHandler.HandleOnAction(exception);
                return Enumerable.Empty<GUID>();
            }
        }

        /// <summary>
        /// Returns address ids within the current radius of the location; no location or a backend
        /// error gives an empty sequence and so an empty list.
        /// </summary>
        private async Task<IEnumerable<GUID>> GetContactGuidsForProximitySearch(GeoLocation geoLocation)
        {
            if (geoLocation == null)
            {
                return Enumerable.Empty<GUID>();
            }

            try
            {
                ContactsInGeoTileList contactsInGeoTileList = await _backend.GetProximityContacts(_sessionId, geoLocation.Latitude, geoLocation.Longitude, _radius);
                return contactsInGeoTileList.Select(contact => contact.AddressGuid)
                                            .Where(addressGuid => addressGuid != null);
            }
            catch (BackendException exception)
            {
                Logger.Error("Error loading contacts in geo tile", exception);
                _generalExceptionHandler.HandleOnAction(exception);
                return Enumerable.Empty<GUID>();
            }
        }

        /// <summary>
        /// A selected point always filters to its tile, even during proximity search; with no
        /// selected point, an active search lists contacts within the radius and otherwise all
        /// contacts are listed.
        /// </summary>
        private async Task UpdateList(GeoSessionDataPoint geoSessionData)
        {
            if (_proximitySearchEnabled && geoSessionData?.Selected != true)
            {
                await UpdateListForProximitySearch(_currentGeoLocation);
            }
            else if (geoSessionData?.Selected == true)
            {
                IEnumerable<GUID> guids = await GetContactGuidsInGeoTile(geoSessionData.GeoTileIdShort);
                UpdateListWithGuidList(guids);
            }
            else
            {
                IEnumerable<GUID> guids = await GetContactGuidsInGeoTile("all");
                UpdateListWithGuidList(guids);
            }
        }

        private async Task UpdateListForProximitySearch(GeoLocation geoLocation)
        {
            IEnumerable<GUID> guids = await GetContactGuidsForProximitySearch(geoLocation);
            UpdateListWithGuidList(guids);
        }

        /// <summary>
        /// Materialises the ids, sets an In filter on the shared query, registers the paging loader
        /// again, starts a reload without awaiting it and raises ContactsListFilteredChanged.
        /// </summary>
        private void UpdateListWithGuidList(IEnumerable<GUID> guids)
        {
            if (guids == null)
            {
                return;
            }

            // Materialised once here, so the lazy sequences from the fetch helpers are enumerated
            // a single time.
            _addressListGuids = guids.ToReadOnlyCollectionOrSelf();

            _addressListQuery.Filter = new GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, _addressListGuids);

            ListContextItem.SetDataSources(sourceConfigurator => { sourceConfigurator.AddPageableDataSource(LoadAddressesAsync); });
            ((IContextItem)ListContextItem).ReloadAsync().Forget();

            ContactsListFilteredChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Paging callback for the list; it reads the shared query when called, so the latest id
        /// filter and order apply.
        /// </summary>
        private async Task<IEnumerable<IDataObject>> LoadAddressesAsync(string searchTerm, int pageIndex, int entriesPerPage, IReadOnlyCollection<FieldName> fieldNames, CancellationToken? cancellationToken)
        {
            DataObjectList list = await _backend.GetDataObjectList(ObjectTypeNames.Address, _addressListQuery, searchTerm, null, pageIndex, entriesPerPage, fieldNames, false, false, null);
            return list.Objects;
        }

        private GeoSessionDataPoint GetSelectedMarker()
        {
            return GetMarkerWithId(_selectedMarkerId);
        }

        /// <summary>
        /// At the same zoom without a pin, redraws the selected marker and refreshes its popup,
        /// both doing nothing when none is selected; with a pin, adds it and reapplies its popup
        /// visibility.
        /// </summary>
        private async Task UpdateSelectedMarker(bool zoomLevelChanged)
        {
            if (!zoomLevelChanged && _pinItem == null)
            {
                GeoSessionDataPoint selectedMarker = GetSelectedMarker();
                await UpdateMarker(selectedMarker);
                await UpdatePopupContent(selectedMarker);
            }

            if (_pinItem != null)
            {
                await AddPin(_pinItem);

                SetPopupVisibility(PIN_TILE_ID, IsPopupVisible);
            }
        }

        /// <summary>
        /// Loads the full address for a list row, makes it the pin, marks its popup open, centres
        /// the map on it and redraws at the current bounds.
        /// </summary>
        public async Task SelectRecord(MassDataListItemViewModel selectedItem)
        {
            if (_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var objectType))
            {
                ICoreDataObject selectedObject = await _dataObjectRepository.GetAsync(objectType, selectedItem.Object.GGUID);
                _pinItem = selectedObject;
                IsPopupOpened = true;
                CenterMap(_pinItem);

                // UpdateMap returns at once if the page has not reported bounds yet.
                await UpdateMap(_currentMapBounds, true);
            }
        }

        /// <summary>
        /// Centres on the object's LATITUDE and LONGITUDE decimal fields, formatted with a period
        /// separator.
        /// </summary>
        private void CenterMap(ICoreDataObject selectedItem)
        {
            var numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            string lat = selectedItem.WrappedDataObject.GetField<decimal>("LATITUDE").ToString(numberFormatInfo);
            string lon = selectedItem.WrappedDataObject.GetField<decimal>("LONGITUDE").ToString(numberFormatInfo);
            ExecuteJavaScript("centerMap(" + lat + ", " + lon + ")");
        }

        /// <summary>
        /// Builds the pin popup from the object and its downloaded contact image, sends it with id
        /// PIN so OnMarkerTapped treats it as the pin, and hides the proximity dialog.
        /// </summary>
        private async Task AddPin(ICoreDataObject selectedItem)
        {
            var numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            string lat = selectedItem.WrappedDataObject.GetField<decimal>("LATITUDE").ToString(numberFormatInfo);
            string lon = selectedItem.WrappedDataObject.GetField<decimal>("LONGITUDE").ToString(numberFormatInfo);

            string popupContent = null;
            // The variable first holds the image result, which then feeds the popup builder.
            popupContent = await _mapPopupContentProvider.DownloadContactImage(selectedItem);
            popupContent = _mapPopupContentProvider.GetPopupFromDataObject(selectedItem, _mapsPopupStyle, popupContent);

            var popupStyle = _mapsPopupStyle == MapsPopupStyle.Attached ? "popupStyleAttached" : "popupStyleFloating";
            ExecuteJavaScriptOnMainThread("addPin(" + lat + ", " + lon + ",  \"" + EscapeJavaScriptString(popupContent) + "\", \"PIN\", \"" + popupStyle + "\")");

            await HideProximitySearchDialog();
        }

        /// <summary>
        /// Only crossing the Small boundary changes the popup style; other display class changes
        /// return early without calling the base method.
        /// </summary>
        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            MapsPopupStyle newmapsPopupStyle = newDisplayClass == DisplayClass.Small ? MapsPopupStyle.Attached : MapsPopupStyle.Floating;
            if (newmapsPopupStyle == _mapsPopupStyle)
            {
                return;
            }

            _mapsPopupStyle = newmapsPopupStyle;
            // Lets the next map update redraw markers without a zoom change; the redraw rebuilds
            // popups since their cached style no longer matches.
            _popupStyleChanged = true;
            OnDisplayClassChanged();
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
        }

        /// <summary>
        /// Tells the page about the change and shows an open proximity dialog again so it is laid
        /// out in the new style.
        /// </summary>
        private void OnDisplayClassChanged()
        {
            ExecuteJavaScriptOnMainThread("onDisplayClasschanged()");

            if (_proximitySearchDialogShown)
            {
                _crossDispatcher.ExecuteAndForget(() => SetProximitySearchDialogVisibility(true));
            }
        }

        private void SetProximitySearchButtonVisibility(bool visible)
        {
            string visibilityString = visible ? "true" : "false";
            ExecuteJavaScriptOnMainThread("setProximitySearchButtonVisibility(\"" + visibilityString + "\")");
        }

        /// <summary>
        /// Only with settable radius: sends button labels, slider limits 1 and 300, and the current
        /// value label, e.g. "&lt;button text&gt;: 30 km".
        /// </summary>
        private void SetupProximitySearchDialog()
        {
            if (!_featureSet.ProximitySearchSettableRadius.IsAvailable)
            {
                return;
            }

            ExecuteJavaScriptOnMainThread("setProximitySearchDeactivateButtonText(\"" + Strings.Exit + "\")");
            ExecuteJavaScriptOnMainThread($"setProximitySearchSliderMinMaxValue({PROXIMITY_SEARCH_MIN_RADIUS_KM}, {PROXIMITY_SEARCH_MAX_RADIUS_KM})");

            string radiusString = Strings.ProximitySearchButtonText + ": " + _radius + " km";
            ExecuteJavaScriptOnMainThread($"setProximitySearchSliderValue(\"{radiusString}\", {_radius})");
            ExecuteJavaScriptOnMainThread("setProximitySearchChangeAnchorButtonText(\"" + Strings.ProximitySearchSetStartingPointButtonText + "\")");
        }

        private void SetProximitySearchButtonText(string buttonText)
        {
            if (buttonText == null)
            {
                return;
            }

            ExecuteJavaScriptOnMainThread("setProximitySearchButtonText(\"" + buttonText + "\")");
        }

        /// <summary>
        /// Sends nothing when the dialog is already hidden.
        /// </summary>
        private async Task HideProximitySearchDialog()
        {
            if (_proximitySearchDialogShown)
            {
                await SetProximitySearchDialogVisibility(false);
            }
        }

        private async Task ToggleProximitySearchDialog()
        {
            await SetProximitySearchDialogVisibility(!_proximitySearchDialogShown);
        }

        /// <summary>
        /// Without settable radius this is a no-op, so the shown flag stays false; otherwise it
        /// notifies listeners, updates the page and flag, re-enables the button and, when opening,
        /// closes the pin popup and clears selection.
        /// </summary>
        private async Task SetProximitySearchDialogVisibility(bool visible)
        {
            if (!_featureSet.ProximitySearchSettableRadius.IsAvailable)
            {
                return;
            }

            string visibilityString = visible ? "true" : "false";
            var popupStyleString = GetPopupStyleAsString();

            ProximitySearchDialogVisibilityChanged?.Invoke(this, visible);

            ExecuteJavaScriptOnMainThread("showProximitySearchDialog(\"" + visibilityString + "\",\"" + popupStyleString + "\")");
            _proximitySearchDialogShown = visible;
            _proximitySearchButtonClickable = true;

            if (visible)
            {
                SetPopupVisibility(PIN_TILE_ID, false);
                await DeselectAllMarkers();
            }
        }

        private string GetPopupStyleAsString()
        {
            return _mapsPopupStyle == MapsPopupStyle.Floating ? "popupStyleFloating" : "popupStyleAttached";
        }

        /// <summary>
        /// Draws the circle centred on the location with the radius in whole km; a null location
        /// draws nothing.
        /// </summary>
        private void ShowProximitySearchCircleWithPin(GeoLocation geoLocation)
        {
            if (geoLocation == null)
            {
                return;
            }

            var numberFormatInfo = new System.Globalization.NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            };
            ExecuteJavaScriptOnMainThread("drawProximitySearchCircleWithPin(" + geoLocation.Latitude.ToString("G15", numberFormatInfo) +
                                          ", " + geoLocation.Longitude.ToString("G15", numberFormatInfo) +
                                          ", " + string.Format("{0}", _radius) + ")");
        }

        private void RemoveProximitySearchCircleWithPin()
        {
            ExecuteJavaScriptOnMainThread("removeProximitySearchCircleWithPin()");
        }

        /// <summary>
        /// Available service: returns its location, or null after an error. Service unavailable but
        /// device able: offers the settings dialog, switches the search off and returns null.
        /// Otherwise shows an error and returns null. Dialogs are queued on the main thread and not
        /// awaited.
        /// </summary>
        private async Task<GeoLocation> GetGeoLocation()
        {
            if (await _geoLocationService.GeoLocationServiceAvailableAsync())
            {
                GeoLocation geoLocation = await _geoLocationService.GetGeoLocation();

                if (geoLocation == null)
                {
                    MainThreadDispatcher.Invoke(async () => await HandleNoLocation());
                }
                return geoLocation;
            }
            else if (_geoLocationService.DeviceCanGetLocation())
            {
                MainThreadDispatcher.Invoke(async () => await ShowEnableGpsDialog());
                _proximitySearchEnabled = false;
                UpdateProximitySearchButtonText();
                return null;
            }
            else
            {
                MainThreadDispatcher.Invoke(async () => await HandleNoLocation());
            }

            return null;
        }

        private void OpenGeoLocationDeviceSettings()
        {
            _geoLocationService.OpenGeoLocationDeviceSettings();
        }

        private void StopGeoLocationServiceIfRunnning()
        {
            _geoLocationService?.StopGeoLocationService();
        }

        /// <summary>
        /// Moves the circle only while the search is on and a location is known.
        /// </summary>
        private void UpdateProximitySearchCircleWithPin(GeoLocation geoLocation)
        {
            if (geoLocation == null || !_proximitySearchEnabled)
            {
                return;
            }

            var numberFormatInfo = new System.Globalization.NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            ExecuteJavaScriptOnMainThread("updateProximitySearchCircleWithPin(" + geoLocation.Latitude.ToString("G15", numberFormatInfo) +
                                          ", " + geoLocation.Longitude.ToString("G15", numberFormatInfo) +
                                          ", " + string.Format("{0}", _radius) + ")");
        }

        /// <summary>
        /// Stops the location service before the base class unloads.
        /// </summary>
        public override void OnUnload()
        {
            StopGeoLocationServiceIfRunnning();
            base.OnUnload();
        }
    }
}

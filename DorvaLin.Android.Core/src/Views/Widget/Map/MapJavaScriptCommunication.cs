/*
 * Serves as the object that the map page's JavaScript calls into. Each exported method receives a
 * call from script, packs any arguments into a domain object such as MapBounds or
 * ChangeAnchorSearchResult when needed, and hands it to the matching command property. The
 * commands are assigned from outside, by MapView's property setters, so a call that arrives before
 * its command is set is dropped rather than queued.
 */
using System.Windows.Input;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using LorleRix.DomainEntity;

namespace DorvaLin.Android.Core.Views.Widget.Map
{
    /// <summary>
    /// Js communication via android interface
    /// Methods are used in js file via
    ///     if (typeof MapsJavaScriptCommunication !== "undefined") {...} 
    /// </summary>
    public sealed class MapJavaScriptCommunication : Object
    {
        public ICommand OnMapInitializedCommand { get; set; }
        public ICommand OnRequestMapUpdateCommand { get; set; }
        public ICommand OnMarkerTappedCommand { get; set; }

        public ICommand OnContactLinkTappedCommand { get; set; }

        public ICommand OnMapTappedCommand { get; set; }

        public ICommand OnPopupClosedCommand { get; set; }
        
        public ICommand OnProximitySearchButtonPressedCommand { get; set; }
        
        public ICommand OnProximitySearchRadiusChangedCommand { get; set; }

        public ICommand OnProximitySearchDeactivateButtonPressedCommand { get; set; }
        
        public ICommand OnProximitySearchChangeAnchorButtonPressedCommand { get; set; }
        
        public ICommand OnProximitySearchChangeAnchorSearchResultCommand { get; set; }

        /// <summary>
        /// Export publishes the method to Java under this exact lowercase name, and
        /// JavascriptInterface is what lets script see it on API 17 and later; the page's call must
        /// match the name character for character.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void initializeMap()
        {
        }

        [Export]
        [JavascriptInterface]
        public void waitForMapInitialized()
        {
        }

        /// <summary>
        /// The page calls this once its map script has loaded; it has no parameter, so the bound
        /// command receives null.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void mapsLoaded()
        {
            ExecuteCommand(OnMapInitializedCommand);
        }

        /// <summary>
        /// Script can pass only primitive and string values across the bridge, so the bounds arrive
        /// as separate numbers whose order must match the page's call.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void requestMapUpdate(
            double topLeftLatitude,
            double bottomRightLatitude,
            double topLeftLongitude,
            double bottomRightLongitude,
            int zoom,
            double centerLatitude,
            double centerLongitude)
        {
            // The argument order is kept unchanged: both latitudes, then both longitudes, then
            // zoom and the center point.
            var mapBounds = new MapBounds(
                topLeftLatitude,
                bottomRightLatitude,
                topLeftLongitude,
                bottomRightLongitude,
                zoom,
                centerLatitude,
                centerLongitude);

            ExecuteCommand(OnRequestMapUpdateCommand, mapBounds);
        }

        [Export]
        [JavascriptInterface]
        public void markerTapped(string markerId)
        {
            ExecuteCommand(OnMarkerTappedCommand, markerId);
        }

        [Export]
        [JavascriptInterface]
        public void mapTapped()
        {
            ExecuteCommand(OnMapTappedCommand);
        }
        
        [Export]
        [JavascriptInterface]
        public void contactLinkTapped(string gguid)
        {
            ExecuteCommand(OnContactLinkTappedCommand, gguid);
        }

        [Export]
        [JavascriptInterface]
        public void popupClosed()
        {
            ExecuteCommand(OnPopupClosedCommand);
        }

        [Export]
        [JavascriptInterface]
        public void changeProximitySearchRadius(int radius)
        {
            
            // The int is boxed to object, so CanExecute and Execute both receive an int radius.
            ExecuteCommand(OnProximitySearchRadiusChangedCommand, radius);
        }

        [Export]
        [JavascriptInterface]
        public void proximitySearchDeactivateButtonPressed()
        {
            ExecuteCommand(OnProximitySearchDeactivateButtonPressedCommand);
        }

        [Export]
        [JavascriptInterface]
        public void proximitySearchChangeAnchorButtonPressed()
        {
            ExecuteCommand(OnProximitySearchChangeAnchorButtonPressedCommand);
        }

        [Export]
        [JavascriptInterface]
        public void proximitySearchButtonPressed()
        {
            ExecuteCommand(OnProximitySearchButtonPressedCommand);
        }
        
        [Export]
        [JavascriptInterface]
        public void changeAnchorSearchResult(bool hasSearchResult, double latitude, double longitude)
        {
            // The flag and both coordinates are passed on even when hasSearchResult is false; the
            // command decides what the coordinates mean in that case.
            var changeAnchorSearchResult = new ChangeAnchorSearchResult(hasSearchResult, latitude, longitude);            
            ExecuteCommand(OnProximitySearchChangeAnchorSearchResultCommand, changeAnchorSearchResult);
        }

        /// <summary>
        /// Android invokes bridge methods on a background thread, not the UI thread, so commands
        /// execute there too. A null command or a false CanExecute ends the call silently, and
        /// script gets no error back.
        /// </summary>
        private static void ExecuteCommand(ICommand command, object commandParameter = null)
        {
            if (command == null || !command.CanExecute(commandParameter))  return;

            command.Execute(commandParameter);
        }
    }
}

using System.Collections.Generic;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.Maps;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Android.Core.Platform
{
    public class MapService : MapServiceBase
    {
        /// <summary>
        /// The destination is formatted into the google.navigation scheme, with a comma joining the
        /// coordinate parts.
        /// </summary>
        protected override MapApp NavigationApp { get; } = new MapApp("", "", "google.navigation:q={0}", ",");
        
        public MapService(ISettings settings, ISystemServices systemServices, IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory)
            : base(settings, systemServices, windowManager, popupViewModelFactory)
        {
        }

        protected override IEnumerable<MapApp> GetMapApps()
        {
            // The geo URI with 0,0 and a query lets the system pick any installed map app.
            yield return new MapApp("SystemDefault", string.Empty, "geo:0,0?q={0}", ",");
        }
    }
}

/*
 * Supplies Android map apps to MapServiceBase. Navigation goes through a google.navigation URI.
 * Plain map display goes through a single system-default entry using the geo: URI scheme, which
 * Android opens in whichever app handles it.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;
using DorvaLin.Core.DSL.ViewModel.Service.Maps;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Android.Core.Platform
{
    public class MapService : MapServiceBase
    {
        protected override IExternalMapApp NavigationApp { get; }

        private readonly ISystemServices _systemServices;
        
        public MapService(ISettings settings, ISystemServices systemServices, IExternalAppConfigurationFactory externalAppConfigurationFactory)
            : base(settings, externalAppConfigurationFactory)
        {
            _systemServices = systemServices;
            NavigationApp = new MapApp(systemServices, "", "", "google.navigation:q={0}", ",");
        }

        protected override IEnumerable<IExternalMapApp> GetMapApps()
        {
            // GetMapApps yields exactly one entry, so the choice of installed map app is left to
            // Android.
            yield return new MapApp(_systemServices, "SystemDefault", string.Empty, "geo:0,0?q={0}", ",");
        }
    }
}

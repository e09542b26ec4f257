/*
 * Chooses which external map app opens an address. OpenMapAsync asks a lazily created app
 * configuration, seeded with the subclass's apps and the default app id from settings. NavigateTo
 * uses the subclass's fixed navigation app instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;

namespace DorvaLin.Core.DSL.ViewModel.Service.Maps
{
    public abstract class MapServiceBase : IMapService
    {
        private readonly Lazy<IExternalAppConfiguration<IExternalMapApp>> _externalAppConfigurationLazy;

        public IExternalAppConfiguration MapApp => _externalAppConfigurationLazy.Value;

        protected abstract IEnumerable<IExternalMapApp> GetMapApps();

        protected abstract IExternalMapApp NavigationApp { get; }

        protected MapServiceBase(ISettings settings, IExternalAppConfigurationFactory externalAppConfigurationFactory)
        {
            // Lazy keeps the abstract GetMapApps from running inside the base constructor, before
            // the subclass constructor has run. A null app list is passed on as null.
            _externalAppConfigurationLazy =
                new Lazy<IExternalAppConfiguration<IExternalMapApp>>(() => externalAppConfigurationFactory.Create(GetMapApps()?.ToArray(), settings.DefaultMapAppId));
        }

        public async Task OpenMapAsync(string street, string city, string country, string zip, string state)
        {
            var mapApp = await _externalAppConfigurationLazy.Value.GetAppAsync();
            // If no app is returned, nothing opens.
            mapApp?.OpenMap(street, zip, city, state, country);
        }

        public void NavigateTo(string street, string city, string country, string zip, string state)
        {
            NavigationApp?.OpenMap(street, zip, city, state, country);
        }
    }
}

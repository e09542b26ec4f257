/*
 * Opens an address in an external map app by filling a URL template with the address parts and
 * handing the result to the system services. Each instance carries its own template and separator,
 * so one class can serve several map apps.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;

namespace DorvaLin.Core.DSL.ViewModel.Service.Maps
{
    public class MapApp : IExternalMapApp
    {
        private readonly ISystemServices _systemServices;
        private readonly string _urlTemplate;
        private readonly string _querySeparator;

        public string Id { get; }

        public string DisplayName { get; }

        public MapApp(ISystemServices systemServices, string id, string displayName, string urlTemplate, string querySeparator)
        {
            Id = id;
            DisplayName = displayName;

            _systemServices = systemServices;
            _urlTemplate = urlTemplate;
            _querySeparator = querySeparator;
        }

        public void OpenMap(string street = null, string zip = null,
            string city = null, string state = null, string country = null)
        {
            var uri = CreateMapUri(street, zip, city, state, country);
            // Text that is not a valid URI yields null, and the call then does nothing.
            if (uri == null) return;

            _systemServices.OpenUri(uri);
        }

        private Uri CreateMapUri(string street = null, string zip = null,
            string city = null, string state = null, string country = null)
        {
            // Null or empty parts are skipped, and the rest keep the order street, zip, city,
            // state, country. For example, street "Main St 1" and city "Berlin" with separator "+"
            // give "Main%20St%201+Berlin".
            var query = string.Join(_querySeparator,
                new[] { street, zip, city, state, country }.Where(value => !string.IsNullOrEmpty(value))
                    .Select(Uri.EscapeDataString));

            // Each address part is escaped before insertion; the separator and template are used as given.
            var uriText = string.Format(_urlTemplate, query);
            try
            {
                return new Uri(uriText);
            }
            catch
            {
                return null;
            }
        }
    }
}

/*
 * An external app that opens a map at an address whose parts are all optional.
 */
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;

namespace DorvaLin.Core.DSL.ViewModel.Service.Maps
{
    public interface IExternalMapApp : IExternalApp
    {
        void OpenMap(string street = null, string zip = null, string city = null, string state = null, string country = null);
    }
}

/*
 * Opens or navigates to an address given by its parts, through a map app whose choice is
 * configurable.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IMapService
    {
        IExternalAppConfiguration MapApp { get; }

        Task OpenMapAsync(string street, string city, string country, string zip, string state);

        void NavigateTo(string street, string city, string country, string zip, string state);
    }
}

/*
 * Adds typed access to the currently configured external app on top of the base configuration
 * contract.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.ExternalApps
{
    public interface IExternalAppConfiguration<TExternalApp> : IExternalAppConfiguration where TExternalApp : class, IExternalApp
    {
        Task<TExternalApp> GetAppAsync();
    }
}

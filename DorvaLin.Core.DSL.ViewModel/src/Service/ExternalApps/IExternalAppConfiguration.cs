/*
 * Exposes whether an external app choice is configurable, the chosen app's display name, and a way
 * to configure it.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;

namespace DorvaLin.Core.DSL.ViewModel.Service.ExternalApps
{
    public interface IExternalAppConfiguration
    {
        bool Configurable { get; }
        string ConfiguredAppDisplayName { get; }
        Task ConfigureAsync();
    }
}

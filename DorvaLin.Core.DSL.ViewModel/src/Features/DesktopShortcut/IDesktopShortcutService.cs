/*
 * Declares one asynchronous operation that updates the desktop shortcut configuration.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut
{
    public interface IDesktopShortcutService
    {
        Task UpdateConfigurationAsync();
    }
}

/*
 * Lifecycle notifications for login, app start, background, foreground and logout; only logout is
 * asynchronous.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Lifecycle
{
    public interface IApplicationLifecycleService
    {
        void OnLogin();

        void OnAppMainStarted();

        void OnAppMainGetIntoBackground();

        void OnAppMainGetIntoForeground();

        Task OnLogoutAsync();
    }
}

/*
 * Per-handler lifecycle callbacks; all are asynchronous except the background transition.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Lifecycle
{
    public interface ILifecycleHandler
    {
        Task OnLoginAsync();

        Task OnAppMainStartedAsync();

        void OnAppMainGetIntoBackground();

        Task OnAppMainGetIntoForegroundAsync();

        Task OnLogoutAsync();
    }
}

using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle
{
    public interface ILifecycleHandler
    {
        /// <summary>
        /// You can use this event to initialize something and navigate to the InApp after login only.
        /// </summary>
        Task OnLoginAsync();

        /// <summary>
        /// You can use this event in case you want to open something based on the app lifecycle.
        /// Like a start page depending on launch arguments.
        /// </summary>
        Task OnAppMainStartedAsync();

        /// <summary>
        /// You can use this event in case you want to close something, e.g. a panel WHICH MIGHT NOT CONTAIN ANY UNSAVED DATA!
        /// </summary>
        Task OnAppMainGetIntoBackgroundAsync();

        /// <summary>
        /// You can use this event in case you want to open something, e.g. last visited panel
        /// </summary>
        Task OnAppMainGetIntoForegroundAsync();

        /// <summary>
        /// You can use this event to close something.
        /// </summary>
        Task OnLogoutAsync();
    }
}

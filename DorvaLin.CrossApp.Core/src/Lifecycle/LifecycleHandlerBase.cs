/*
 * Gives every lifecycle event an empty virtual hook. Each async method calls the matching
 * synchronous hook and returns an already completed task, so a subclass may override either form.
 * A subclass that overrides an async method without calling base skips its synchronous hook.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Lifecycle
{
    public abstract class LifecycleHandlerBase : ILifecycleHandler
    {
        public virtual void OnLogin()
        {
        }

        public virtual void OnAppMainStarted()
        {
        }

        /// <summary>
        /// Has no async wrapper; the service calls this hook directly.
        /// </summary>
        public virtual void OnAppMainGetIntoBackground()
        {
        }

        public virtual void OnAppMainGetIntoForeground()
        {
        }

        public virtual void OnLogout()
        {
        }

        public virtual Task OnLoginAsync()
        {
            OnLogin();
            // Task.FromResult(true) is already complete, so an awaiting caller continues
            // immediately.
            return Task.FromResult(true);
        }

        public virtual Task OnAppMainStartedAsync()
        {
            OnAppMainStarted();
            return Task.FromResult(true);
        }

        public virtual Task OnAppMainGetIntoForegroundAsync()
        {
            OnAppMainGetIntoForeground();
            return Task.FromResult(true);
        }

        public virtual Task OnLogoutAsync()
        {
            OnLogout();
            return Task.FromResult(true);
        }
    }
}

/*
 * Base class for lifecycle handlers with empty synchronous hooks. Each async hook calls its
 * synchronous counterpart and returns an already-completed task. A subclass overrides either the
 * synchronous hook, which runs inline, or the async one.
 */
using DorvaLin.Core.Framework.Lifecycle;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle
{
    using System.Threading.Tasks;

    public abstract class LifecycleHandlerBase : ILifecycleHandler
    {
        public virtual void OnLogin()
        {
        }

        public virtual void OnAppMainStarted()
        {
        }

        public virtual void OnAppMainGetIntoBackground()
        {
        }

        public virtual void OnAppMainGetIntoForeground()
        {
        }

        public virtual void OnLogout()
        {
        }

        /// <summary>
        /// Overriding an async hook replaces this default, so the matching synchronous hook is then
        /// not called unless the override calls it.
        /// </summary>
        public virtual Task OnLoginAsync()
        {
            OnLogin();
            // Task.FromResult(true) is already complete, so awaiting callers continue without
            // waiting.
            return Task.FromResult(true);
        }

        public virtual Task OnAppMainStartedAsync()
        {
            OnAppMainStarted();
            return Task.FromResult(true);
        }

        public virtual Task OnAppMainGetIntoBackgroundAsync()
        {
            OnAppMainGetIntoBackground();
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

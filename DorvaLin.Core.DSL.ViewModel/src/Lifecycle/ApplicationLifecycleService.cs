/*
 * Fans each application lifecycle event (login, main start, background, foreground, logout) out to
 * a fixed set of lifecycle handlers. The handlers are built through IOC in CreateItems, and the
 * registry base exposes them as Items. Each event has a synchronous entry point that starts the
 * async version and returns without awaiting it. Each async version hands a per-handler call to
 * InvokeHandlers. InvokeHandlers runs all handlers together through Task.WhenAll and logs failures
 * instead of rethrowing them.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    using Base;
    using Base.Setting;

    using VelreRa.Extensions;
    using VelreRa.Logging;

    using Framework.Common.Pluggable.Registry;
    using Framework.Lifecycle;

    using Handler;

    public class ApplicationLifecycleService : CollectionRegistryBase<ILifecycleHandler>, IApplicationLifecycleService
    {
        private static readonly ILogger Logger = LogManager.Get<ApplicationLifecycleService>();

        /// <summary>
        /// The order here is the order in which handler tasks are started for each event. Handlers
        /// whose async hook only wraps a synchronous one finish their work in this order.
        /// </summary>
        protected override IEnumerable<ILifecycleHandler> CreateItems()
        {
            yield return IOC.Construct<SynchronizationLifecycleHandler>();
            yield return IOC.Construct<SessionAwareCacheLifecycleHandler>();
            yield return IOC.Construct<DeferredStartupActionsLifecycleHandler>();
            yield return IOC.Construct<NotificationCenterLifecycleHandler>();
            yield return IOC.Construct<PhoneCallLifeCycleHandler>();
            yield return IOC.Construct<FingerprintAuthenticationLifecycleHandler>();
            yield return IOC.Construct<CertificateErrorLifecycleHandler>();
            yield return IOC.Construct<ActualizeDataObjectSearchColumnLifecycleHandler>();
            yield return IOC.Construct<MdmAppConfigLifecycleHandler>();
        }

        /// <summary>
        /// The synchronous entry points return as soon as the async work has been started, so
        /// callers cannot see when the handlers finish.
        /// </summary>
        public void OnLogin()
        {
            OnLoginAsync().Forget();
        }

        public void OnAppMainStarted()
        {
            OnAppMainStartedAsync().Forget();
        }

        public void OnAppMainGetIntoBackground()
        {
            OnAppMainGetIntoBackgroundAsync().Forget();
        }

        public void OnAppMainGetIntoForeground()
        {
            OnAppMainGetIntoForegroundAsync().Forget();
        }

        public void OnLogout()
        {
            OnLogoutAsync().Forget();
        }

        /// <summary>
        /// Awaitable variants for callers that must wait until every handler has finished.
        /// </summary>
        public async Task OnLoginAsync()
        {
            await InvokeHandlers(lifecycleHandler => lifecycleHandler.OnLoginAsync());
        }

        public async Task OnAppMainStartedAsync()
        {
            await InvokeHandlers(lifecycleHandler => lifecycleHandler.OnAppMainStartedAsync());
        }

        public async Task OnAppMainGetIntoBackgroundAsync()
        {
            await InvokeHandlers(lifecycleHandler => lifecycleHandler.OnAppMainGetIntoBackgroundAsync());
        }

        public async Task OnAppMainGetIntoForegroundAsync()
        {
            await InvokeHandlers(lifecycleHandler => lifecycleHandler.OnAppMainGetIntoForegroundAsync());
        }

        public async Task OnLogoutAsync()
        {
            await InvokeHandlers(lifecycleHandler => lifecycleHandler.OnLogoutAsync());
        }

        /// <summary>
        /// CallerMemberName fills handlerMethodName with the calling method's name, for example
        /// "OnLoginAsync", and that name is used only in log messages.
        /// </summary>
        private async Task InvokeHandlers(Func<ILifecycleHandler, Task> handlerFunc, [CallerMemberName] string handlerMethodName = "")
        {
            // With no handlers there is nothing to await or log, so return early.
            if (!Items.Any())
            {
                return;
            }

            try
            {
                // Select creates one wrapped task per handler, and WhenAll awaits all of them
                // concurrently. Handlers do not wait for one another.
                await Task.WhenAll(Items.Select(handler => InvokeHandler(handler, handlerFunc, handlerMethodName)));
            }
            catch (Exception e)
            {
                // Each handler call already catches its own exceptions, so this catch mostly
                // covers failures from enumerating Items or building the tasks. The exception is
                // logged and not rethrown.
                Logger.Error("Error while calling lifecycle handler for " + handlerMethodName, e);
            }
        }

        private async Task InvokeHandler(ILifecycleHandler handler, Func<ILifecycleHandler, Task> handlerFunc, string handlerMethodName)
        {
            try
            {
                // Catching here isolates each handler: one handler throwing does not fault WhenAll
                // or stop the others.
                await handlerFunc(handler);
            }
            catch (Exception e)
            {
                // The log names the concrete handler type and the event method, for example
                // "CertificateErrorLifecycleHandler.OnLogoutAsync".
                Logger.Error("Error while calling lifecycle handler for " + handler.GetType().Name + "." + handlerMethodName, e);
            }
        }
    }
}

/*
 * Collects a fixed set of lifecycle handlers and forwards each application lifecycle event to all
 * of them. The synchronous login, start and foreground entry points start the matching async
 * method without waiting for it. Async events run all handlers concurrently through Task.WhenAll.
 * Background is handled synchronously, one handler after another. Every handler call is wrapped so
 * that an exception is logged with the event name and does not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using DorvaLin.CrossApp.Core.Lifecycle.Handler;

namespace DorvaLin.CrossApp.Core.Lifecycle
{
    /// <summary>
    ///     Eine Registry fasst alle ILifecycleHandler zusammen und ruft sie auf
    /// </summary>
    public class ApplicationLifecycleService : CollectionRegistryBase<ILifecycleHandler>, IApplicationLifecycleService
    {
        private static readonly ILogger Logger = LogManager.Get<ApplicationLifecycleService>();

        /// <summary>
        /// Yields the handlers in a fixed order, each resolved through IOC.Construct. Order matters
        /// for the sequential background call; for async events it only decides which handler
        /// starts first.
        /// </summary>
        protected override IEnumerable<ILifecycleHandler> CreateItems()
        {
            yield return IOC.Construct<SynchronizationLifecycleHandler>();
            yield return IOC.Construct<SessionAwareCacheLifecycleHandler>();
            yield return IOC.Construct<NotificationCenterLifecycleHandler>();
            yield return IOC.Construct<PhoneCallLifeCycleHandler>();
            yield return IOC.Construct<ActualizeDataObjectSearchColumnLifecycleHandler>();
            yield return IOC.Construct<DesktopShortcutConfigurationLifecycleHandler>();
            yield return IOC.Construct<CallerIdentificationLifecycleHandler>();
            yield return IOC.Construct<WatchSynchronizationLifecycleHandler>();
            yield return IOC.Construct<PushNotificationLifecycleHandler>();
        }

        /// <summary>
        /// Returns at once. Exceptions thrown by handlers are already caught and logged inside
        /// InvokeHandlersAsync, so nothing is lost by not awaiting here.
        /// </summary>
        public void OnLogin()
        {
            // Fire & forget, damit bei offline Login kein Synchronisieren blockieren kann.
            OnLoginAsync().Forget();
        }

        public void OnAppMainStarted()
        {
            // Fire & forget, damit bei offline Login kein Synchronisieren blockieren kann.
            OnAppMainStartedAsync().Forget();
        }

        /// <summary>
        /// The only event without an async path in this class, so handlers run synchronously on the
        /// caller's thread.
        /// </summary>
        public void OnAppMainGetIntoBackground()
        {
            InvokeHandlers(lifecycleHandler => lifecycleHandler.OnAppMainGetIntoBackground());
        }

        public void OnAppMainGetIntoForeground()
        {
            // Fire & forget, damit bei offline Login kein Synchronisieren blockieren kann.
            OnAppMainGetIntoForegroundAsync().Forget();
        }

        public async Task OnLoginAsync()
        {
            await InvokeHandlersAsync(lifecycleHandler => lifecycleHandler.OnLoginAsync());
        }

        public async Task OnAppMainStartedAsync()
        {
            await InvokeHandlersAsync(lifecycleHandler => lifecycleHandler.OnAppMainStartedAsync());
        }

        public async Task OnAppMainGetIntoForegroundAsync()
        {
            await InvokeHandlersAsync(lifecycleHandler => lifecycleHandler.OnAppMainGetIntoForegroundAsync());
        }

        /// <summary>
        /// Has no synchronous counterpart here, so callers must await it themselves.
        /// </summary>
        public async Task OnLogoutAsync()
        {
            await InvokeHandlersAsync(lifecycleHandler => lifecycleHandler.OnLogoutAsync());
        }

        /// <summary>
        /// CallerMemberName fills handlerMethodName with the calling method's name, e.g.
        /// "OnLoginAsync", which then appears in log messages.
        /// </summary>
        private async Task InvokeHandlersAsync(Func<ILifecycleHandler, Task> handlerFunc,
            [CallerMemberName] string handlerMethodName = "")
        {
            // Ohne Items parallel die Task erzeugen - Performence :)
            if (!Items.Any())
            {
                return;
            }

            try
            {
                // Select creates one task per handler as WhenAll enumerates, so all handlers run
                // at the same time with no ordering between them. Each InvokeHandler catches its
                // own handler's failures, so the catch below only sees errors raised outside them,
                // such as while enumerating Items.
                await Task.WhenAll(Items.Select(handler => InvokeHandler(handler, handlerFunc, handlerMethodName)));
            }
            catch (Exception exception)
            {
                Logger.Error("Error while calling lifecycle handler for " + handlerMethodName, exception);
            }
        }

        private void InvokeHandlers(Action<ILifecycleHandler> handlerAction,
            [CallerMemberName] string handlerMethodName = "")
        {
            // Same empty check as the async path; with no handlers, the call does nothing.
            if (!Items.Any())
            {
                return;
            }

            // Alle Handler nacheinander ausführen. Die Handler bauen i.d.R. auf vorher ausgeführten Handlern auf
            // (z.B. Parametrisierung der Phone-Call App).
            foreach (var lifecycleHandler in Items)
            {
                // The try is per handler, so one throwing handler does not stop the ones after it.
                try
                {
                    handlerAction.Invoke(lifecycleHandler);
                }
                catch (Exception exception)
                {
                    Logger.Error("Error while calling lifecycle handler for " + handlerMethodName, exception);
                }
            }
        }

        /// <summary>
        /// Turns a failing handler into a normally completed task after logging. For example, a
        /// login failure is logged as "PhoneCallLifeCycleHandler.OnLoginAsync", so WhenAll never
        /// faults because of a handler.
        /// </summary>
        private async Task InvokeHandler(ILifecycleHandler handler, Func<ILifecycleHandler, Task> handlerFunc, string handlerMethodName)
        {
            try
            {
                await handlerFunc.Invoke(handler);
            }
            catch (Exception exception)
            {
                Logger.Error("Error while calling lifecycle handler for " + handler.GetType().Name + "." + handlerMethodName,
                    exception);
            }
        }
    }
}

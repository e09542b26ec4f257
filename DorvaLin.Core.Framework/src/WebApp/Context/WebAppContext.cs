/*
 * Wraps a form view model's context so the web app can look up context items by name. Wrappers are
 * built on demand by the factory and cached, and a wrapped item that supports change detection is
 * subscribed to. Its changes are collected into one batch under a lock, and only one flush is
 * pending at a time. The flush waits for the form view model to finish its events, then runs
 * through the main thread dispatcher, invalidating each collected wrapper once. Unload drops the
 * subscriptions and the cached wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context
{
    internal sealed class WebAppContext : IWebAppContext
    {
        private readonly IWebAppContextFactory _webAppContextFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IFormViewModel _formViewModel;
        private readonly IContext _context;
        /// <summary>
        /// Cache of wrappers by name; the factory returns null for unsupported item types, and Get
        /// stores that null too, so later lookups of that name return null without asking the
        /// factory again.
        /// </summary>
        private readonly IDictionary<string, IWebAppContextItem> _items = new Dictionary<string, IWebAppContextItem>();
        private readonly object _invalidationDeferLock = new object();
        /// <summary>
        /// Wrappers waiting to be invalidated by the next flush, kept free of duplicates; read and
        /// written only while holding _invalidationDeferLock.
        /// </summary>
        private readonly List<IWebAppContextItem> _contextItemsWithDeferredInvalidations = new List<IWebAppContextItem>();
        /// <summary>
        /// Each change-detecting context item whose ChangeDetected event is subscribed, mapped to
        /// its wrapper; the keys are exactly what UnloadChangeRegistrations must unsubscribe.
        /// </summary>
        private readonly Dictionary<IContextItemWithChangeDetection, IWebAppContextItem> _changeContextItems = new Dictionary<IContextItemWithChangeDetection, IWebAppContextItem>();
        /// <summary>
        /// True from the moment a flush is scheduled until RaiseDeferredInvalidations has run;
        /// guarded by the same lock as the pending list.
        /// </summary>
        private bool _currentlyDeferringInvalidations;

        /// <summary>
        /// Names come straight from the underlying context, so they include entries never wrapped
        /// and entries with no wrapper type.
        /// </summary>
        public IEnumerable<string> Names => _context.Select(contextEntry => contextEntry.Key);
        public IWebAppContextItem Primary => GetPrimary();

        public WebAppContext(IWebAppContextFactory webAppContextFactory, IMainThreadDispatcher mainThreadDispatcher, IFormViewModel formViewModel)
        {
            _webAppContextFactory = webAppContextFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _formViewModel = formViewModel;
            _context = formViewModel.Context;
        }

        /// <summary>
        /// Only probes the context with the requested type; no wrapper is created or cached.
        /// </summary>
        public bool IsOfType<TContextItem>(string name) where TContextItem : class, IContextItem
        {
            return _context.TryGet(name, out TContextItem contextItem);
        }

        public IWebAppContextItem Get(string name)
        {
            // On a cache miss a name unknown to the context returns null and is not cached, so a
            // later call retries the lookup; a known name is wrapped, cached and subscribed once.
            if (!_items.TryGetValue(name, out var result))
            {
                if (!_context.TryGet(name, out IContextItem contextItem))
                {
                    return null;
                }

                result = CreateItem(name, contextItem);
                _items[name] = result;
                RegisterToChanges(contextItem, result);
            }

            return result;
        }

        private IWebAppContextItem GetPrimary()
        {
            // Goes through Get so the primary item shares the same cached wrapper as a lookup by
            // its name.
            return _context.TryGetPrimaryName(out var primaryName)
                ? Get(primaryName)
                : null;
        }

        private IWebAppContextItem CreateItem(string name, IContextItem contextItem)
        {
            return _webAppContextFactory.CreateItem(name, contextItem);
        }

        private void UnloadItems()
        {
            foreach (var item in _items.Values)
            {
                item?.Unload();
            }

            _items.Clear();
        }

        private void RegisterToChanges(IContextItem contextItem, IWebAppContextItem webAppContextItem)
        {
            // Items without change detection are skipped, and so is an item already subscribed; if
            // one context item were stored under two names, only the first wrapper created would
            // receive its invalidations.
            if (!(contextItem is IContextItemWithChangeDetection contextItemWithChangeDetection) ||
                _changeContextItems.ContainsKey(contextItemWithChangeDetection))
            {
                return;
            }

            contextItemWithChangeDetection.ChangeDetected += OnContextItemChangeDetected;
            _changeContextItems[contextItemWithChangeDetection] = webAppContextItem;
        }

        private void UnloadChangeRegistrations()
        {
            foreach (var contextItemWithChangeDetection in _changeContextItems.Keys)
            {
                contextItemWithChangeDetection.ChangeDetected -= OnContextItemChangeDetected;
            }

            _changeContextItems.Clear();
        }

        /// <summary>
        /// Triggered when change is detected on an instance of <see cref="IContextItemWithChangeDetection"/>.
        /// </summary>
        /// <param name="contextItem">An instance of <see cref="IContextItemWithChangeDetection"/>
        /// for which the change has been detected.</param>
        private void OnContextItemChangeDetected(IContextItemWithChangeDetection contextItem)
        {
            // Changes from items that are not subscribed, or whose wrapper is null, are ignored.
            if (!_changeContextItems.TryGetValue(contextItem, out var webAppContextItem) || webAppContextItem == null)
            {
                return;
            }

            lock (_invalidationDeferLock)
            {
                // Several changes of one item before a flush collapse into a single invalidation.
                if (!_contextItemsWithDeferredInvalidations.Contains(webAppContextItem))
                {
                    _contextItemsWithDeferredInvalidations.Add(webAppContextItem);
                }

                // A flush is already scheduled, so the item just joins its batch.
                if (_currentlyDeferringInvalidations)
                {
                    // Wait for the pending completion.
                    return;
                }

                _currentlyDeferringInvalidations = true;
                // The flag is set before the task starts, so a change raised while the task runs
                // only adds to the list.
                WaitAndRaiseInvalidationsAsync().Forget();
            }
        }

        private async Task WaitAndRaiseInvalidationsAsync()
        {
            // The post sits in finally so that a failing FinishEventsAsync still triggers the
            // flush; otherwise the flag would stay set and no later change would ever be raised.
            try
            {
                // At least defer until FormViewModel finished
                // queueing events.
                await _formViewModel.FinishEventsAsync();
            }
            finally
            {
                // Continue on main thread so that there is at most one
                // WaitAndRaiseInvalidation task running.
                _mainThreadDispatcher.Post(RaiseDeferredInvalidations);
            }
        }

        /// <summary>
        /// Runs on the main thread and fires each pending wrapper's interop event and Invalidated
        /// event. The finally clears the list and the flag even if a handler throws, in which case
        /// the remaining wrappers of that batch are not triggered.
        /// </summary>
        private void RaiseDeferredInvalidations()
        {
            lock (_invalidationDeferLock)
            {
                try
                {
                    foreach (var contextItem in _contextItemsWithDeferredInvalidations)
                    {
                        contextItem.TriggerInvalidated();
                    }
                }
                finally
                {
                    _contextItemsWithDeferredInvalidations.Clear();
                    _currentlyDeferringInvalidations = false;
                }
            }
        }

        public void Unload()
        {
            // Subscriptions are removed before the wrappers are unloaded, so no new change is
            // routed to a wrapper being torn down.
            UnloadChangeRegistrations();
            UnloadItems();
        }
    }
}

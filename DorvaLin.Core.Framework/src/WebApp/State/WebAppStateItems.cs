/*
 * Holds a widget's named state items in insertion order and turns their individual Changed events
 * into one collection-level Changed event plus a version number. AsDictionary exposes the items
 * together with that version under "STATE_VERSION". Update applies an incoming JSON object to the
 * updateable items and holds back change notifications until all of them are applied, so a batch
 * raises at most one event. Unload detaches from every item and unloads it.
 */
using System;
using System.Collections.Generic;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.State.Items;

namespace DorvaLin.Core.Framework.WebApp.State
{
    internal sealed class WebAppStateItems : IWebAppStateItems
    {
        private static readonly ILogger Logger = LogManager.Get<WebAppStateItems>();

        /// <summary>
        /// Starts at 1 and increases by one for each raised Changed event; it is never reset, not
        /// even by Unload.
        /// </summary>
        private int _version = 1;
        private bool _deferStateChanges;
        private bool _stateChangesDeferred;
        /// <summary>
        /// A list rather than a dictionary keeps insertion order and accepts duplicate names.
        /// AsDictionary keeps the last item per name, while Update sends a matching token to each
        /// of them.
        /// </summary>
        private readonly List<(string, IWebAppStateItem)> _items = new List<(string, IWebAppStateItem)>();

        public IReadOnlyDictionary<string, IWebAppStateItem> AsDictionary()
        {
            var stateItemsDictionary = new Dictionary<string, IWebAppStateItem>();
            var stateVersionStateItem = new WebAppValueStateItem<int>(_version);
            // Written first, so an item named "STATE_VERSION" would replace the version entry.
            stateItemsDictionary["STATE_VERSION"] = stateVersionStateItem;

            foreach ((string name, IWebAppStateItem stateItem) in _items)
            {
                stateItemsDictionary[name] = stateItem;
            }

            return stateItemsDictionary;
        }

        public void Add(string name, IWebAppStateItem stateItem)
        {
            _items.Add((name, stateItem));

            // Only dynamic items can report changes; Unload removes this same subscription.
            if (stateItem is IWebAppDynamicStateItem dynamicStateItem)
            {
                dynamicStateItem.Changed += OnStateItemChanged;
            }
        }

        public void Update(JToken stateUpdateJToken)
        {
            // Anything other than a JSON object, including null, is ignored.
            if (!(stateUpdateJToken is JObject stateJObject))
            {
                return;
            }

            DeferStateChanges(() =>
                              {
                                  try
                                  {
                                      foreach ((string name, IWebAppStateItem stateItem) in _items)
                                      {
                                          if (!(stateItem is IWebAppUpdateableStateItem updateableStateItem))
                                          {
                                              continue;
                                          }

                                          // Items missing from the update keep their current
                                          // value.
                                          JToken stateItemToken = stateJObject[name];
                                          if (stateItemToken == null)
                                          {
                                              continue;
                                          }

                                          UpdateItem(name, updateableStateItem, stateItemToken);
                                      }
                                  }
                                  catch (Exception exception)
                                  {
                                      // Per-item errors are handled in UpdateItem, so this catch
                                      // covers failures outside a single item's update, and such a
                                      // failure ends the loop for the remaining items.
                                      Logger.Error("Received invalid state update.", exception);
                                  }
                              });
        }

        private void UpdateItem(string name, IWebAppUpdateableStateItem stateItem, JToken stateItemToken)
        {
            try
            {
                // A failing item is logged and skipped, so the other items are still updated.
                stateItem.UpdateFromJson(stateItemToken);
            }
            catch (Exception exception)
            {
                Logger.Error($"Error updating state item \"{name}\" with \"{stateItemToken}\"", exception);
            }
        }

        public event EventHandler Changed;

        /// <summary>
        /// While the action runs, changes only set a flag. The finally block clears the deferral
        /// even when the action throws, then raises one Changed event if anything changed.
        /// </summary>
        private void DeferStateChanges(Action action)
        {
            _deferStateChanges = true;
            _stateChangesDeferred = false;
            try
            {
                action();
            }
            finally
            {
                _deferStateChanges = false;
                if (_stateChangesDeferred)
                {
                    OnStateChanged();
                    _stateChangesDeferred = false;
                }
            }
        }

        private void OnStateItemChanged(object sender, EventArgs eventArgs)
        {
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            if (_deferStateChanges)
            {
                _stateChangesDeferred = true;
                return;
            }

            // The version is bumped before the event, so handlers already see the new value
            // through AsDictionary.
            _version++;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Unload()
        {
            // Unsubscribes before unloading each item, so nothing an item raises during its Unload
            // reaches this collection.
            foreach ((_, IWebAppStateItem stateItem) in _items)
            {
                if (stateItem is IWebAppDynamicStateItem dynamicStateItem)
                {
                    dynamicStateItem.Changed -= OnStateItemChanged;
                }

                stateItem.Unload();
            }

            _items.Clear();
        }
    }
}

/*
 * Exposes a collection of state items to the web app's interop layer and turns item changes into
 * an interop change event. The constructor subscribes to the items' Changed event and creates the
 * event object. Script updates go into the items through UpdateAsync. Any Changed notification the
 * items raise fires the event with Current as read at that moment. Unload must run to detach the
 * handler and release both the event and the items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;
using DorvaLin.Core.Framework.WebApp.Interop.Events;
using DorvaLin.Core.Framework.WebApp.State.Items;

namespace DorvaLin.Core.Framework.WebApp.State
{
    internal class WebAppState : IWebAppState
    {
        private readonly IWebAppStateItems _items;
        private readonly IWebAppInteropEvent<IReadOnlyDictionary<string, IWebAppStateItem>, bool> _changeEvent;

        public WebAppState(
            IWebAppInteropEventFactory webAppInteropEventFactory,
            IWebAppStateItems webAppStateItems)
        {
            _items = webAppStateItems;
            // From here on, the items hold a reference to this object until Unload removes the
            // handler.
            _items.Changed += OnItemsChanged;

            _changeEvent = webAppInteropEventFactory.Create<IReadOnlyDictionary<string, IWebAppStateItem>, bool>();
        }

        [WebAppInteropObjectProperty("_current")]
        public IReadOnlyDictionary<string, IWebAppStateItem> Current =>
            _items.AsDictionary();

        [WebAppInteropObjectProperty("updateSupported")]
        public bool UpdateSupported => true;

        [WebAppInteropObjectMethod("_update")]
        public Task UpdateAsync(JToken stateUpdateJToken)
        {
            if (_items == null)
            {
                return Task.FromException<IWebAppStateItems>(new System.ArgumentException("State is not valid."));
            }

            _items.Update(stateUpdateJToken);
            return Task.CompletedTask;
        }

        [WebAppInteropObjectProperty("onChangeSupported")]
        public bool OnChangeSupported => true;

        [WebAppInteropObjectMethod("onChange")]
        public IWebAppInteropEventRegistration OnChange(WebAppInteropCallback callback)
        {
            // Each callback gets its own registration from the change event; the returned object
            // is handed back to the script side.
            return _changeEvent.RegisterCallback(callback);
        }

        private void OnItemsChanged(object sender, System.EventArgs eventArgs)
        {
            TriggerChangeEvent();
        }

        [WebAppInteropObjectMethod("_triggerChangeEvent")]
        public void TriggerChangeEvent()
        {
            // Current is read from the items when the event fires, so callbacks see the state at
            // trigger time. Script can also fire this directly through _triggerChangeEvent.
            _changeEvent.Trigger(Current, false);
        }

        public void Unload()
        {
            // The change event is released first. The handler is then removed so later item
            // changes no longer reach it, and only then are the items themselves unloaded.
            _changeEvent.Unload();
            _items.Changed -= OnItemsChanged;
            _items.Unload();
        }
    }
}

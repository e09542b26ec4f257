/*
 * Supplies a do-nothing implementation of the web app state contract. Both support flags report
 * false, the current state is a permanently empty dictionary, updates complete at once without
 * effect, change registration returns null, and unloading does nothing. The private constructor
 * leaves the static Instance as the only way to obtain one.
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
    public class WebAppNullState : IWebAppState
    {
        public static WebAppNullState Instance = new WebAppNullState();

        [WebAppInteropObjectProperty("updateSupported")]
        public bool UpdateSupported => false;

        [WebAppInteropObjectProperty("onChangeSupported")]
        public bool OnChangeSupported => false;

        [WebAppInteropObjectProperty("_current")]
        public IReadOnlyDictionary<string, IWebAppStateItem> Current { get; } = new Dictionary<string, IWebAppStateItem>();

        private WebAppNullState()
        {
        }

        [WebAppInteropObjectMethod("_update")]
        public Task UpdateAsync(JToken stateUpdateJToken)
        {
            return Task.CompletedTask;
        }

        [WebAppInteropObjectMethod("onChange")]
        public IWebAppInteropEventRegistration OnChange(WebAppInteropCallback callback)
        {
            // Callers must handle a null registration, because there is no change event to
            // register against.
            return null;
        }

        public void Unload()
        {
        }
    }
}

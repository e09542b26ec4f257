/*
 * A dynamic state item that can also take new values from JSON.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.State.Items {
    internal interface IWebAppUpdateableStateItem : IWebAppDynamicStateItem, IWebAppStateItem {
        void UpdateFromJson(JToken newStateJson);
    }
}

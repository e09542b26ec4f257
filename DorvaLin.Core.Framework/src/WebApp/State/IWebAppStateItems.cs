/*
 * Internal collection of named state items. It can be read as a read-only dictionary, updated from
 * a JSON state update, and unloaded as a whole, and it has a Changed event.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.State.Items;

namespace DorvaLin.Core.Framework.WebApp.State {
    internal interface IWebAppStateItems {
        IReadOnlyDictionary<string, IWebAppStateItem> AsDictionary();

        void Update(JToken stateUpdateJToken);

        void Unload();

        event EventHandler Changed;
    }
}

/*
 * A state item that adds a Changed event for changes to its value.
 */
using System;

namespace DorvaLin.Core.Framework.WebApp.State.Items {
    internal interface IWebAppDynamicStateItem : IWebAppStateItem {
        event EventHandler Changed;
    }
}

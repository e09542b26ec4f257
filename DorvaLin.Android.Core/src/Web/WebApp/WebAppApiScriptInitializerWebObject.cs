/*
 * WebView-exposed object whose single script method, initApp, runs the action supplied at
 * construction, letting page JavaScript trigger native API script initialization.
 */
using System;
using Android.Webkit;
using Java.Interop;

namespace DorvaLin.Android.Core.Web.WebApp
{
    public class WebAppApiScriptInitializerWebObject : Java.Lang.Object
    {
        private readonly Action _initializeApiScriptAction;

        public WebAppApiScriptInitializerWebObject(Action initializeApiScriptAction)
        {
            _initializeApiScriptAction = initializeApiScriptAction;
        }

        [Export]
        [JavascriptInterface]
        public void initApp()
        {
            _initializeApiScriptAction.Invoke();
        }
    }
}

/*
 * Java object handed to an Android WebView so page JavaScript can reach the native bridge. post
 * passes a method name and JSON parameters with no result; call returns the bridge's string result
 * synchronously.
 */
using Android.Webkit;
using Java.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;

namespace DorvaLin.Android.Core.Web.Interop.Bridge
{
    public class WebViewNativeBridgeWebObject : Java.Lang.Object
    {
        private readonly IWebViewNativeBridge _nativeBridge;

        public WebViewNativeBridgeWebObject(IWebViewNativeBridge nativeBridge)
        {
            _nativeBridge = nativeBridge;
        }

        /// <summary>
        /// Export together with JavascriptInterface exposes the method to scripts under its
        /// lower-case C# name.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void post(string methodName, string parametersJson)
        {
            _nativeBridge.HandlePost(methodName, parametersJson);
        }

        [Export]
        [JavascriptInterface]
        public string call(string methodName, string parametersJson)
        {
            return _nativeBridge.HandleCall(methodName, parametersJson);
        }
    }
}

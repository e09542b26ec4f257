/*
 * Exposes the serialized web app API to page JavaScript as a Java object. Each method, visible to
 * scripts under its lower-case name, passes its arguments straight to IWebAppSerializedApi with no
 * checks or conversion. Values cross as strings, many of them JSON text, plus integer ids that
 * name interop objects and event registrations. JavaScript calls into these methods run on a
 * WebView background thread, not the main thread. Calls carrying a promise or request token return
 * nothing here; the token is passed on with the call.
 */
using Android.Webkit;
using Java.Interop;
using DorvaLin.Core.Framework.WebApp.Api;

namespace DorvaLin.Android.Core.Web.WebApp
{
    public class WebAppApiWebObject : Java.Lang.Object
    {
        private readonly IWebAppSerializedApi _webAppApi;

        public WebAppApiWebObject(IWebAppSerializedApi webAppApi)
        {
            _webAppApi = webAppApi;
        }

        [Export]
        [JavascriptInterface]
        public bool hasCapability(string capabilityId)
        {
            return _webAppApi.HasCapability(capabilityId);
        }

        [Export]
        [JavascriptInterface]
        public string getProperty(string propertyName)
        {
            return _webAppApi.GetProperty(propertyName);
        }

        [Export]
        [JavascriptInterface]
        public void setProperty(string propertyName, string value)
        {
            _webAppApi.SetProperty(propertyName, value);
        }

        [Export]
        [JavascriptInterface]
        public string getPropertyValue(int interopObjectId, string propertyName)
        {
            return _webAppApi.GetPropertyValue(interopObjectId, propertyName);
        }

        [Export]
        [JavascriptInterface]
        public string invokeMethod(int interopObjectId, string methodName, string argumentsJson)
        {
            return _webAppApi.InvokeMethod(interopObjectId, methodName, argumentsJson);
        }

        [Export]
        [JavascriptInterface]
        public void invokeMethodWithPromise(int interopObjectId, string methodName, string argumentsJson, string promiseToken)
        {
            _webAppApi.InvokeMethodWithPromise(interopObjectId, methodName, argumentsJson, promiseToken);
        }

        [Export]
        [JavascriptInterface]
        public void unregisterEventRegistration(int interopObjectId, int eventRegistrationId)
        {
            _webAppApi.UnregisterEventRegistration(interopObjectId, eventRegistrationId);
        }

        [Export]
        [JavascriptInterface]
        public void showDialog(string title, string message, string style, string buttons, bool buttonsArePreset, string promiseToken)
        {
            _webAppApi.ShowDialog(title, message, style, buttons, buttonsArePreset, promiseToken);
        }

        [Export]
        [JavascriptInterface]
        public void reload()
        {
            _webAppApi.Reload();
        }

        [Export]
        [JavascriptInterface]
        public void navigate(string navigationParamsJson, string promiseToken)
        {
            _webAppApi.Navigate(navigationParamsJson, promiseToken);
        }

        [Export]
        [JavascriptInterface]
        public void navigateHome()
        {
            _webAppApi.NavigateHome();
        }

        [Export]
        [JavascriptInterface]
        public void navigateBack()
        {
            _webAppApi.NavigateBack();
        }

        [Export]
        [JavascriptInterface]
        public void urlChanged(string url)
        {
            _webAppApi.UrlChanged(url);
        }

        [Export]
        [JavascriptInterface]
        public void fetch(string token, string requestJson)
        {
            _webAppApi.Fetch(token, requestJson);
        }

        [Export]
        [JavascriptInterface]
        public void openSearch(string token, string objectTypeName, string queryJson)
        {
            _webAppApi.OpenSearch(token, objectTypeName, queryJson);
        }

        [Export]
        [JavascriptInterface]
        public void requestResize(double width, double height)
        {
            _webAppApi.RequestResize(width, height);
        }
    }
}

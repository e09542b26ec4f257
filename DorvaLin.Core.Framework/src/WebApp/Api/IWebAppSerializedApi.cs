/*
 * Mirrors the typed web app API in a form a JavaScript bridge can call. Arguments and results
 * travel as strings and JSON text, and host-side objects are addressed by integer interop object
 * ids. Operations that finish later return nothing directly; instead they take a promise token
 * that ties their outcome to a promise on the script side.
 */
namespace DorvaLin.Core.Framework.WebApp.Api {
    /// <summary>
    /// API implementation compatible with javascript WebApps.
    /// </summary>
    public interface IWebAppSerializedApi {
        string ApiObjectName { get; }

        string ApiScriptSource { get; }

        bool HasCapability(string capabilityId);

        string GetProperty(string propertyName);
        void SetProperty(string propertyName, string value);
        string GetPropertyValue(int interopObjectId, string propertyName);

        string InvokeMethod(int interopObjectId, string methodName, string argumentsJson);
        /// <summary>
        /// InvokeMethod returns its result as a string at once, while this variant hands its
        /// outcome back later under the given promise token.
        /// </summary>
        void InvokeMethodWithPromise(int interopObjectId, string methodName, string argumentsJson, string promiseToken);
        void UnregisterEventRegistration(int interopObjectId, int eventRegistrationId);

        void ShowDialog(string title, string message, string style, string buttons, bool buttonsArePreset, string promiseToken);
        void Reload();
        void Navigate(string navigationParamsJson, string promiseToken);
        void NavigateHome();
        void NavigateBack();
        void UrlChanged(string url);
        void Fetch(string promiseToken, string requestJson);
        void OpenSearch(string promiseToken, string objectTypeName, string queryJson);
        void RequestResize(double width, double height);
    }
}

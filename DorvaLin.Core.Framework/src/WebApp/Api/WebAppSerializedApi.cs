/*
 * Bridges a hosted web page's script and the native web app API, using strings and JSON as the
 * only exchange format. Synchronous calls return a string directly. Asynchronous ones finish later
 * by running script in the host that resolves or rejects a promise named by a token the page
 * supplied. Native objects shown to script are wrapped as interop objects in a lazily created
 * cache keyed by integer id, and later property reads, method calls and event unregistrations find
 * them by that id. Most native calls are dispatched to the main thread, and most failures are
 * logged and turned into empty strings, error values or rejected promises.
 */
namespace DorvaLin.Core.Framework.WebApp.Api
{
    using Activation;
    using VelreRa.Extensions;
    using VelreRa.Logging;
    using Common;
    using Common.Threading;
    using Context.Items;
    using Dialog;
    using Interop;
    using Interop.Callbacks;
    using Navigation;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Rest;
    using Search;
    using State;
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using DorvaLin.Core.Base.Resource.Tokens;
    using LorleRix.DomainEntity;

    internal class WebAppSerializedApi : IWebAppSerializedApi
    {
        /// <summary>
        /// Native-side name reported through ApiObjectName.
        /// </summary>
        private const string API_NATIVE_OBJECT_NAME = "DORVALIN_DIRECT_API";
        /// <summary>
        /// Script-side object name used when building the callback invocation script in
        /// InvokeCallback.
        /// </summary>
        private const string API_SCRIPT_OBJECT_NAME = "SD_DIRECT_API";

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IWebAppApi _webAppApi;
        private readonly IWebAppHost _webAppHost;

        /// <summary>
        /// Stays null until CreateInteropObject first wraps a non-null object, and is then built
        /// with InvokeCallback as the route by which wrapped objects call into script. Host unload
        /// clears it but keeps the instance.
        /// </summary>
        private WebAppInteropObjectCache _interopObjectCache;
        /// <summary>
        /// Makes InitializeActivationService attach the ActivationChanged handler at most once.
        /// </summary>
        private bool _activationServiceInitialized;

        internal ILogger Logger = LogManager.Get<WebAppSerializedApi>();

        #region IWebAppCallbackHandler

        public string ApiObjectName => API_NATIVE_OBJECT_NAME;
        /// <summary>
        /// Reads the embedded script resource again on every access; nothing is cached.
        /// </summary>
        public string ApiScriptSource => GetApiScriptSource();

        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to Unloaded at construction so that cached interop objects are released when
        /// the page goes away. The handler detaches itself.
        /// </summary>
        internal WebAppSerializedApi(IMainThreadDispatcher mainThreadDispatcher, IWebAppApi webAppApi, IWebAppHost webAppHost)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _webAppApi = webAppApi;
            _webAppHost = webAppHost;
            _webAppHost.Unloaded += OnHostUnloaded;
        }

        #endregion

        #region Capabilities

        /// <summary>
        /// Converts the id string to a nullable enum value and asks the API only when a value came
        /// out. No value, or any exception from conversion or lookup, gives false; exceptions are
        /// also logged.
        /// </summary>
        public bool HasCapability(string capabilityId)
        {
            try
            {
                WebAppCapabilities? capability = capabilityId.ToEnumValue<WebAppCapabilities?>();
                return capability.HasValue && _webAppApi.HasCapabilites(capability.Value);
            }
            catch (Exception exc)
            {
                Logger.Error($"Error getting capability \"{capabilityId}\".", exc);
                return false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Runs on the calling thread, unlike the setters. Results are plain strings,
        /// "true"/"false", or compact JSON. Unknown names and any exception both give an empty
        /// string, so the caller cannot tell them apart.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            try
            {
                switch (propertyName)
                {
                    case "Context.primaryDataObject":
                        return GetPrimaryDataObjectContextItem();
                    case "Navigation.intents":
                        // GetIntents already yields a JSON array string, including "[]" on
                        // failure.
                        return ValidateStringPropertyValue(GetIntents());

                    case "Navigation.reloadSupported":
                        return ConvertBoolPropertyValueToString(_webAppApi.ReloadSupported);

                    case "locale.language":
                        return ValidateStringPropertyValue(_webAppApi.Language);

                    case "restEnabled":
                        return ConvertBoolPropertyValueToString(_webAppApi.HasCapabilites(WebAppCapabilities.Rest));

                    case "State":
                        return GetState();
                    
                    case "Parent.location":
                        // A null parent URL becomes an empty string.
                        return ValidateStringPropertyValue(_webAppHost.ParentUrl);
                    
                    case "InputDevices":
                        // Wrapped as interop objects so script can later read properties and call
                        // methods on them by id.
                        return SerializeAsInteropObject(_webAppApi.InputDevices);
                    
                    case "Settings":
                        return SerializeAsInteropObject(_webAppApi.Settings);
                    case "_styling.designTokens":
                        // Keys starting with an underscore are served like the others; nothing
                        // here restricts them.
                        return SerializeDesignTokens();
                    case "_styling.webFontStylesheetUrl":
                        return SerializeWebFontStylesheetUri();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception exc)
            {
                Logger.Error($"Error calling GetProperty for \"{propertyName}\".", exc);
                return string.Empty;
            }
        }

        /// <summary>
        /// Work runs on the main thread, and errors there are only logged. Just
        /// "ActivationService.enabled" with "true" in any letter case has an effect. "false" and
        /// every other value do nothing, so activation can be switched on here but never off.
        /// </summary>
        public void SetProperty(string propertyName, string value)
        {
            InvokeOnMainThread(
                () =>
                {
                    switch (propertyName)
                    {
                        case "ActivationService.enabled":
                            if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
                            {
                                InitializeActivationService();
                            }
                            break;
                        default:
                            return;
                    }
                },
                () => $"Error calling SetProperty for \"{propertyName}\" and value \"{value}\"."
            );
        }

        private string ValidateStringPropertyValue(string propertyValue)
        {
            return propertyValue ?? string.Empty;
        }

        private string ConvertBoolPropertyValueToString(bool propertyValue)
        {
            return propertyValue ? "true" : "false";
        }

        /// <summary>
        /// A null object makes CreateInteropObject return null, which serializes as the Null value,
        /// not Undefined.
        /// </summary>
        private string SerializeAsInteropObject(object interactedObject)
        {
            var interopObject = CreateInteropObject(interactedObject);
            return SerializeInteropValue(interopObject?.Serialize() ?? WebAppInteropValues.Null);
        }

        #endregion

        #region Interop objects

        /// <summary>
        /// Null input returns null before the cache is created, so passing null never allocates the
        /// cache.
        /// </summary>
        internal WebAppInteropObject CreateInteropObject(object interactedObject)
        {
            if (interactedObject == null)
            {
                return null;
            }

            if (_interopObjectCache == null)
            {
                _interopObjectCache = new WebAppInteropObjectCache(InvokeCallback);
            }

            return _interopObjectCache.GetInteropObject(interactedObject);
        }

        /// <summary>
        /// Clear leaves the same cache instance, with its callback, in place for objects created
        /// after an unload.
        /// </summary>
        private void UnregisterInteropObjects()
        {
            if (_interopObjectCache != null)
            {
                _interopObjectCache.Clear();
            }
        }

        /// <summary>
        /// An id not in the cache gives serialized Undefined. An exception while reading the
        /// property gives a serialized error value carrying the exception message, not an empty
        /// string.
        /// </summary>
        public string GetPropertyValue(int interopObjectId, string propertyName)
        {
            WebAppInteropObject interopObject;
            if (!_interopObjectCache.TryGetInteropObjectById(interopObjectId, out interopObject))
            {
                return SerializeInteropValue(WebAppInteropValues.Undefined);
            }

            try
            {
                return SerializeInteropValue(interopObject.GetPropertyValue(propertyName));
            }
            catch (Exception exc)
            {
                Logger.Error($"Error while getting value of property \"{propertyName}\".", exc);
                return SerializeInteropValue(WebAppInteropValues.CreateError(exc.Message));
            }
        }

        /// <summary>
        /// argumentsJson must parse as a JSON array. Input such as "{}" or malformed text makes
        /// JArray.Parse throw, and that is reported as an error value just like a failure inside
        /// the invoked method.
        /// </summary>
        public string InvokeMethod(int interopObjectId, string methodName, string argumentsJson)
        {
            try
            {
                var arguments = JArray.Parse(argumentsJson);

                var result = InvokeMethod(interopObjectId, methodName, arguments);
                return SerializeInteropValue(result);
            }
            catch (Exception exc)
            {
                Logger.Error($"Error while invoking \"{methodName}\" with parameters \"{argumentsJson}\".", exc);
                return SerializeInteropValue(WebAppInteropValues.CreateError(exc.Message));
            }
        }

        /// <summary>
        /// An unknown id gives Undefined instead of an error, matching GetPropertyValue.
        /// </summary>
        private JToken InvokeMethod(int interopObjectId, string methodName, JArray arguments)
        {
            WebAppInteropObject interopObject;
            if (!_interopObjectCache.TryGetInteropObjectById(interopObjectId, out interopObject))
            {
                return WebAppInteropValues.Undefined;
            }

            return interopObject.InvokeMethod(methodName, arguments);
        }

        /// <summary>
        /// On success the result reaches script later through ResolvePromise; a rejection passes
        /// the error string through unchanged. Parse failures and unknown ids reject at once. For
        /// example, an unknown id throws "Invalid object." and the promise is rejected with "Native
        /// invoke failed: Invalid object.".
        /// </summary>
        public void InvokeMethodWithPromise(int interopObjectId, string methodName, string argumentsJson, string promiseToken)
        {
            try
            {
                var arguments = JArray.Parse(argumentsJson);

                InvokeMethodWithPromise(
                    interopObjectId,
                    methodName,
                    arguments,
                    (result) => ResolvePromise(promiseToken, SerializeInteropValue(result)),
                    (error) => RejectPromise(promiseToken, error)
                );
            }
            catch (Exception exc)
            {
                Logger.Error($"Error while invoking \"{methodName}\" with parameters \"{argumentsJson}\".", exc);
                RejectPromise(promiseToken, $"Native invoke failed: {exc.Message}");
            }
        }

        private void InvokeMethodWithPromise(
            int interopObjectId,
            string methodName,
            JArray arguments,
            WebAppInteropPromiseResolveDelegate resolveDelegate,
            WebAppInteropPromiseRejectDelegate rejectDelegate)
        {
            WebAppInteropObject interopObject;
            if (!_interopObjectCache.TryGetInteropObjectById(interopObjectId, out interopObject))
            {
                // The catch in the public overload turns this into the immediate rejection.
                throw new AggregateException("Invalid object.");
            }

            interopObject.InvokeAsyncMethod(methodName, arguments, resolveDelegate, rejectDelegate);
        }

        /// <summary>
        /// Interop objects call this when a callback registered by script should fire. The
        /// arguments become compact JSON and are escaped before being inserted into the generated
        /// script. Failures are only logged, so script never hears of a callback that could not be
        /// delivered.
        /// </summary>
        private void InvokeCallback(int callbackId, JArray arguments)
        {
            try
            {
                string argumentsJson = SerializeInteropValue(arguments).JavaScriptEscape(true);
                _webAppHost?.ExecuteJavaScript($"{API_SCRIPT_OBJECT_NAME}._invokeCallback({callbackId}, {argumentsJson});");
            }
            catch (Exception exc)
            {
                Logger.Error("Error while invoking callback.", exc);
            }
        }

        /// <summary>
        /// Unknown ids are ignored without any report.
        /// </summary>
        public void UnregisterEventRegistration(int interopObjectId, int eventRegistrationId)
        {
            WebAppInteropObject interopObject;
            if (_interopObjectCache.TryGetInteropObjectById(interopObjectId, out interopObject))
            {
                interopObject.UnregisterEventRegistration(eventRegistrationId);
            }
        }

        /// <summary>
        /// Formatting.None keeps the JSON on one line so it can be embedded directly in generated
        /// script calls.
        /// </summary>
        private string SerializeInteropValue(JToken token)
        {
            return token.ToString(Formatting.None);
        }

        #endregion

        #region Activation

        private void InitializeActivationService()
        {
            // Does nothing without a host, so the flag stays false and a later call with "true"
            // tries again.
            if (_activationServiceInitialized || _webAppHost == null)
            {
                return;
            }

            _webAppHost.ActivationChanged += OnActivationChanged;

            _activationServiceInitialized = true;
        }

        /// <summary>
        /// Forwards the host's activation state to script as a boolean literal.
        /// </summary>
        private void OnActivationChanged(IWebAppHost webAppHost, bool isActive)
        {
            string isActiveScriptValue = isActive ? "true" : "false";
            _webAppHost?.ExecuteJavaScript($"SD_DIRECT_API.ActivationService._notify({isActiveScriptValue});");
        }

        #endregion

        #region Context

        /// <summary>
        /// Only a primary item of type DataObject is exposed. A missing context, a missing primary
        /// item or any other type gives serialized Undefined.
        /// </summary>
        public string GetPrimaryDataObjectContextItem()
        {
            IWebAppContextItem primaryContextItem = _webAppApi.Context?.Primary;
            if (primaryContextItem == null || primaryContextItem.Type != WebAppContextItemType.DataObject)
            {
                return SerializeInteropValue(WebAppInteropValues.Undefined);
            }

            return SerializeAsInteropObject(primaryContextItem);
        }

        #endregion

        #region Dialog

        /// <summary>
        /// The request is built on the calling thread, so invalid arguments reject the promise
        /// immediately. Showing the dialog happens on the main thread as a fire-and-forget task
        /// that handles its own errors.
        /// </summary>
        public void ShowDialog(string title, string message, string style, string buttons, bool buttonsArePreset, string promiseToken)
        {
            WebAppDialogRequest dialogRequest;
            try
            {
                dialogRequest = new WebAppDialogRequest(title, message, style, buttons, buttonsArePreset);
                _mainThreadDispatcher.Invoke(() => ShowDialogAsync(dialogRequest, promiseToken).Forget());
            }
            catch (Exception exc)
            {
                Logger.Error("Failed creating dialog.", exc);
                RejectPromise(promiseToken, "Failed creating dialog.");
                return;
            }
        }

        /// <summary>
        /// A null result counts as a failure and rejects; otherwise the promise resolves with the
        /// chosen action id. Because of ConfigureAwait(false), the resolve or reject after the
        /// await may run on a thread-pool thread instead of the main thread.
        /// </summary>
        private async Task ShowDialogAsync(WebAppDialogRequest dialogRequest, string promiseToken)
        {
            try
            {
                WebAppDialogResult dialogResult = await _webAppApi.ShowDialogAsync(dialogRequest).ConfigureAwait(false);
                if (dialogResult == null)
                {
                    RejectPromise(promiseToken, "Failed showing dialog.");
                    return;
                }

                ResolvePromise(promiseToken, dialogResult?.ActionId);
            }
            catch (Exception exc)
            {
                Logger.Error("Failed showing dialog.", exc);
                RejectPromise(promiseToken, "Failed showing dialog.");
                return;
            }
        }

        #endregion

        #region Navigation

        public void Reload()
        {
            InvokeOnMainThread(
                () => _webAppApi.Reload(),
                () => "Error calling Reload.");
        }

        /// <summary>
        /// Parsing happens inside the dispatched task. Bad JSON and a null params result therefore
        /// both reject with the same "Native navigate failed" message.
        /// </summary>
        public void Navigate(string navigationParamsJson, string promiseToken)
        {
            _mainThreadDispatcher.Invoke(() => NavigateAsync(navigationParamsJson, promiseToken).Forget());
        }

        private async Task NavigateAsync(string navigationParamsJson, string promiseToken)
        {
            try
            {
                var navigationParams = WebAppNavigationParams.Create(navigationParamsJson);
                if (navigationParams == null)
                {
                    RejectPromise(promiseToken, "Native navigate failed");
                    return;
                }

                await _webAppApi.NavigateAsync(navigationParams).ConfigureAwait(false);
                // Navigation has no result value, so the promise resolves with an empty string.
                ResolvePromise(promiseToken, string.Empty);
            }
            catch (Exception exc)
            {
                Logger.Error($"Error calling Navigate with params {navigationParamsJson}", exc);
                RejectPromise(promiseToken, "Native navigate failed");
                return;
            }
        }

        public void NavigateHome()
        {
            InvokeOnMainThread(
                () => _webAppApi.NavigateHome(),
                () => "Error calling NavigateHome.");
        }

        public void NavigateBack()
        {
            InvokeOnMainThread(
                () => _webAppApi.NavigateBack(),
                () => "Error calling NavigateBack.");
        }

        public void UrlChanged(string url)
        {
            InvokeOnMainThread(
                () => _webAppApi.UrlChanged(url),
                () => $"Error calling UrlChanged with url \"{url}\".");
        }

        /// <summary>
        /// JToken.ToString() without arguments produces indented JSON, unlike the compact output of
        /// SerializeInteropValue. An exception gives an empty array string.
        /// </summary>
        public string GetIntents()
        {
            try
            {
                return JArray.FromObject(_webAppApi.Intents.ToArray()).ToString();
            }
            catch (Exception exc)
            {
                Logger.Error("Error calling GetIntents.", exc);
                return new JArray().ToString();
            }
        }

        #endregion

        #region Rest       

        public void Fetch(string promiseToken, string requestJson)
        {
            _mainThreadDispatcher.Invoke(() => FetchAsync(promiseToken, requestJson).Forget());
        }

        /// <summary>
        /// A disabled REST capability rejects with its own message and is not logged. Every other
        /// failure, including invalid request JSON, is logged and rejected with a generic message.
        /// </summary>
        internal async Task FetchAsync(string promiseToken, string requestJson)
        {
            try
            {
                var request = new WebAppRestRequest(requestJson);
                var response = await _webAppApi.Fetch(request).ConfigureAwait(false);
                ResolvePromise(promiseToken, response.ToJson());
            }
            catch (WebAppRestDisabledException)
            {
                RejectPromise(promiseToken, "Rest API is disabled");
            }
            catch (Exception exc)
            {
                Logger.Error($"Error calling Fetch with request \"{requestJson}\".", exc);
                RejectPromise(promiseToken, "Native fetch failed");
            }
        }
        
        #endregion

        #region Search

        public void OpenSearch(string promiseToken, string objectTypeName, string queryJson)
        {
            _mainThreadDispatcher.Invoke(() => OpenSearchAsync(promiseToken, objectTypeName, queryJson).Forget());
        }

        internal async Task OpenSearchAsync(string promiseToken, string objectTypeName, string queryJson)
        {
            try
            {
                var query = new WebAppSearchQuery(queryJson);
                // The object type name string is cast explicitly to ObjectTypeName before the
                // search opens.
                WebAppSearchResponse response = await _webAppApi.OpenSearchAsync((ObjectTypeName)objectTypeName, query).ConfigureAwait(false);
                ResolvePromise(promiseToken, response.ToJson());
            }
            catch (Exception exc)
            {
                Logger.Error($"Error calling OpenSearch with object type {objectTypeName} and query \"{queryJson}\".", exc);
                RejectPromise(promiseToken, "Native openSearch failed");
            }
        }

        #endregion

        #region State

        /// <summary>
        /// A null state gives serialized Undefined; otherwise the state is wrapped as an interop
        /// object.
        /// </summary>
        private string GetState()
        {
            IWebAppState state = _webAppApi.State;
            if (state == null)
            {
                return SerializeInteropValue(WebAppInteropValues.Undefined);
            }

            return SerializeAsInteropObject(state);
        }

        #endregion

        #region Styling

        /// <summary>
        /// Writes the design tokens as one flat compact JSON object in enumeration order. For
        /// example, tokens A="x" and B="y" give {"A":"x","B":"y"}.
        /// </summary>
        private string SerializeDesignTokens()
        {
            var sb = new StringBuilder();
            using (var sw = new System.IO.StringWriter(sb))
            {
                using (var writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Formatting.None;

                    writer.WriteStartObject();

                    foreach (var token in _webAppApi.DesignTokens)
                    {
                        writer.WritePropertyName(token.Name);
                        writer.WriteValue(token.Value);
                    }

                    writer.WriteEndObject();
                }

                // The writer has been disposed by this point, so everything written has been
                // flushed into sb.
                return sb.ToString();
            }
        }
        
        /// <summary>
        /// A null URI gives an empty string.
        /// </summary>
        private string SerializeWebFontStylesheetUri()
        {
            return _webAppApi.WebFontStylesheetUri?.ToString() ?? string.Empty;
        }

        #endregion

        #region Ui

        /// <summary>
        /// Runs on the main thread; a failure is only logged and nothing is returned to script.
        /// </summary>
        public void RequestResize(double width, double height)
        {
            InvokeOnMainThread(
                () => _webAppApi.RequestResize(width, height),
                () => $"Error calling RequestResize with width \"{width}\" and height \"{height}\"."
            );
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Loads WebAppBridge.js from this assembly's embedded resources in the WebApp.Api
        /// location.
        /// </summary>
        private string GetApiScriptSource()
        {
            return typeof(WebAppSerializedApi).GetTypeInfo().Assembly.ReadResourceStream("WebApp.Api", "WebAppBridge.js").AsString();
        }

        /// <summary>
        /// Token and result are both escaped so that quotes or other special characters cannot
        /// break the generated script. With no host no script runs, and script-side failures are
        /// only logged.
        /// </summary>
        private void ResolvePromise(string promiseToken, string result)
        {
            try
            {
                _webAppHost?.ExecuteJavaScript($"SD_DIRECT_API._resolvePromise({promiseToken.JavaScriptEscape(true)}, {result.JavaScriptEscape(true)});");
            }
            catch (Exception exc)
            {
                Logger.Error($"Error while resolving promise \"{promiseToken}\".", exc);
            }
        }

        /// <summary>
        /// Escapes the token and error message the same way as ResolvePromise and logs any failure.
        /// </summary>
        private void RejectPromise(string promiseToken, string error)
        {
            try
            {
                _webAppHost?.ExecuteJavaScript($"SD_DIRECT_API._rejectPromise({promiseToken.JavaScriptEscape(true)}, {error.JavaScriptEscape(true)});");
            }
            catch (Exception exc)
            {
                Logger.Error($"Error while rejecting promise \"{promiseToken}\".", exc);
            }
        }

        /// <summary>
        /// Detaches first so this handler runs once per host, then clears every cached interop
        /// object.
        /// </summary>
        private void OnHostUnloaded(object sender, EventArgs eventArgs)
        {
            _webAppHost.Unloaded -= OnHostUnloaded;
            UnregisterInteropObjects();
        }

        /// <summary>
        /// The synchronous overload runs the action inside Invoke on the main thread, so exceptions
        /// are logged there.
        /// </summary>
        private void InvokeOnMainThread(Action action, Func<string> exceptionMessageFunc)
        {
            _mainThreadDispatcher.Invoke(() => Invoke(action, exceptionMessageFunc));
        }

        /// <summary>
        /// The task-returning overload starts the action on the main thread without waiting for it.
        /// InvokeAsync logs any exception that happens before or after the first await.
        /// </summary>
        private void InvokeOnMainThread(Func<Task> action, Func<string> exceptionMessageFunc)
        {
            _mainThreadDispatcher.Invoke(() => InvokeAsync(action, exceptionMessageFunc).Forget());
        }

        /// <summary>
        /// The message delegate runs only when an exception occurs, so interpolated messages are
        /// built just on failure.
        /// </summary>
        private void Invoke(Action action, Func<string> exceptionMessage)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception exc)
            {
                Logger.Error(exceptionMessage.Invoke(), exc);
            }
        }

        private async Task InvokeAsync(Func<Task> action, Func<string> exceptionMessage)
        {
            try
            {
                await action.Invoke().ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                Logger.Error(exceptionMessage.Invoke(), exc);
            }
        }

        #endregion
    }
}

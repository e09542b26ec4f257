/*
 * Reflects over the interop object's methods to build two name maps: web-exposed names to native
 * MethodInfo for calls from the page, and native method names to InvokesWebMethod attributes for
 * calls to the page. HandlePost and HandleCall parse a JSON argument array, convert each element
 * to its parameter type and invoke the method; HandleCall answers with a small JSON envelope
 * holding either a result or an error. Outgoing calls serialize their arguments and run
 * window.dorvalin.invokeWeb through the script invoker, and calls deserialize the returned JSON.
 * The page-side script is served as a shared embedded resource through IWebViewBridgeScript.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Interop.Script;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Bridge
{
    /// <summary>
    /// Connects one interop object to one web view: page script calls native methods by their
    /// exposed names, and native code calls page functions through window.dorvalin.invokeWeb.
    /// </summary>
    [NotNull]
    internal sealed class WebViewBridge : IWebViewBridge
    {
        #region --- Fields ---

        [NotNull] private static readonly ILogger Logger = LogManager.Get<WebViewBridge>();

        /// <summary>
        /// All bridges share this handler; it is built the first time RequestHandler is read and
        /// then reused.
        /// </summary>
        [NotNull] private static readonly Lazy<IWebRequestHandler>
            BridgeScriptRequestHandlerLazy = new Lazy<IWebRequestHandler>(CreateBridgeScriptRequestHandler);

        [NotNull] private readonly object _interopObject;
        /// <summary>
        /// Deferred so the reflection scan in LoadMethods runs on the first lookup in either
        /// direction rather than in the constructor; the default Lazy mode runs it at most once,
        /// even under concurrent first use.
        /// </summary>
        [NotNull] private readonly Lazy<WebViewBridgeMethodCollection> _methods;
        [NotNull] private readonly IWebViewScriptInvoker _scriptInvoker;

        [NotNull]
        private WebViewBridgeMethodCollection Methods => _methods.Value;

        #endregion

        #region --- Lifecycle ---

        public WebViewBridge(
            [NotNull] IWebViewScriptInvoker scriptInvoker,
            [NotNull] object interopObject)
        {
            _scriptInvoker = scriptInvoker;
            _interopObject = interopObject;
            _methods = new Lazy<WebViewBridgeMethodCollection>(LoadMethods);
        }

        [NotNull]
        private WebViewBridgeMethodCollection LoadMethods()
        {
            var nativeMethods = new Dictionary<string, InvokesWebMethodAttribute>();
            var webMethods = new Dictionary<string, MethodInfo>();

            // A null interop object yields no methods, which leaves both maps empty, so every
            // lookup misses.
            var runtimeMethods = _interopObject?.GetType().GetRuntimeMethods();

            foreach (var runtimeMethod in runtimeMethods ?? Enumerable.Empty<MethodInfo>())
            {
                var handlesWebInvocationAttr =
                    runtimeMethod.GetCustomAttribute<HandlesWebInvocationAttribute>();

                // HandlesWebInvocation takes precedence: a method carrying both attributes is
                // registered only as callable from the page, and its InvokesWebMethod is ignored.
                // A duplicate exposed name overwrites the earlier entry, so the method enumerated
                // last keeps the name.
                if (handlesWebInvocationAttr != null)
                {
                    webMethods[handlesWebInvocationAttr.MethodNameExposedToWeb] = runtimeMethod;
                    continue;
                }

                var invokesWebMethodAttribute =
                    runtimeMethod.GetCustomAttribute<InvokesWebMethodAttribute>();

                if (invokesWebMethodAttribute != null)
                {
                    // The key is the plain method name so the CallerMemberName-based helpers can
                    // find it; overloads that share a name collapse into one entry.
                    nativeMethods[runtimeMethod.Name] = invokesWebMethodAttribute;
                }
            }

            // The first map answers native-to-web lookups and the second answers web-to-native
            // lookups, matching the collection's parameter order.
            return new WebViewBridgeMethodCollection(nativeMethods, webMethods);
        }

        #endregion

        #region --- IWebViewNativeBridge ---

        string IWebViewNativeBridge.ObjectName => "dorvalinNative";

        public void HandlePost([CanBeNull] string webMethodName, [CanBeNull] string argsJson)
        {
            try
            {
                // An unknown name is silently ignored. Only WebViewNativeInvocationException is
                // caught and logged here, so other exceptions reach the caller.
                if (!Methods.TryGetNativeMethod(webMethodName, out var nativeMethodInfo))
                {
                    return;
                }

                var argsArray = DeserializeArguments(argsJson);
                InvokeNativeMethod(nativeMethodInfo, argsArray);
            }
            catch (WebViewNativeInvocationException exc)
            {
                Logger.Error($"Native post error for method {webMethodName}" +
                             $" and arguments {argsJson}.", exc);
            }
        }

        [CanBeNull]
        public string HandleCall([CanBeNull] string webMethodName, [CanBeNull] string argsJson)
        {
            try
            {
                if (!Methods.TryGetNativeMethod(webMethodName, out var nativeMethodInfo))
                {
                    // Replies take the form {"error": message} or {"result": value}; an unknown
                    // name gives {"error":"Method not found."} without invoking anything.
                    return SerializeError("Method not found.");
                }

                var argsArray = DeserializeArguments(argsJson);

                var result = InvokeNativeMethod(nativeMethodInfo, argsArray);
                // A failure inside SerializeResult is logged and rethrown unwrapped, so it
                // bypasses the catch below and leaves HandleCall as an exception rather than as an
                // error envelope.
                return SerializeResult(result);
            }
            catch (WebViewNativeInvocationException exc)
            {
                Logger.Error($"Native call error for method {webMethodName}" +
                             $" and arguments {argsJson}.", exc);

                return SerializeError("Method invocation failed.");
            }
        }

        private object[] DeserializeArguments([CanBeNull] string argsJson)
        {
            // A missing or empty argument string means a call with no arguments, which matches
            // only parameterless methods.
            if (string.IsNullOrEmpty(argsJson))
            {
                return new object[0];
            }

            try
            {
                return JsonConvert.DeserializeObject<object[]>(argsJson);
            }
            catch (Exception exc)
            {
                // Wrapping the error in WebViewNativeInvocationException lets HandlePost and
                // HandleCall catch parse errors the same way as invocation errors.
                throw new WebViewNativeInvocationException(
                    "Failed deserializing native method argument array: " + argsJson, exc);
            }
        }

        [CanBeNull]
        private object InvokeNativeMethod(
            [NotNull] MethodInfo nativeMethodInfo,
            [NotNull] object[] argsArray)
        {
            try
            {
                var parameterInfo = nativeMethodInfo.GetParameters();

                // The counts must match exactly, and optional or params parameters get no special
                // handling; for example, "[]" sent to a one-parameter method fails here.
                if (parameterInfo.Length != argsArray.Length)
                {
                    throw new ArgumentException("Wrong number of arguments.");
                }

                // Json.NET produces loosely typed elements for an object array, such as long for
                // integers and JObject for objects, so each element is passed by position to
                // ConvertObjectValue with that parameter's declared type.
                var convertedArgsArray = argsArray
                    .Select((arg, i) => arg.ConvertObjectValue(parameterInfo[i].ParameterType))
                    .ToArray();

                // A void method returns null here, which HandleCall reports as {"result":null}.
                // Exceptions thrown by the method arrive wrapped by reflection and are wrapped
                // again below.
                return nativeMethodInfo.Invoke(_interopObject, convertedArgsArray);
            }
            catch (Exception exc)
            {
                throw new WebViewNativeInvocationException(
                    "Failed invoking native method: " + nativeMethodInfo.Name, exc);
            }
        }

        [NotNull]
        private string SerializeResult([CanBeNull] object result)
        {
            try
            {
                // Null is written as an explicit JSON null so the result key is always present;
                // other values go through JToken.FromObject with default settings.
                var root = new JObject(new JProperty("result",
                    result == null ? JValue.CreateNull() : JToken.FromObject(result)));
                return root.ToString(Formatting.None);
            }
            catch (Exception exc)
            {
                Logger.Error($"Failed serializing native call result: {result}", exc);
                throw;
            }
        }

        [NotNull]
        private string SerializeError([NotNull] string error)
        {
            var root = new JObject(new JProperty("error", error));
            return root.ToString(Formatting.None);
        }

        #endregion

        #region --- IWebViewWebBridge ---

        [NotNull]
        public object[] CollectArguments([CanBeNull] params object[] args)
        {
            // Returns the params array unchanged, so CollectArguments(a, b) builds the argsArray
            // for the invoke methods; with no arguments it yields an empty array.
            return args;
        }

        [NotNull]
        public async Task InvokePostAsync(
            [CanBeNull] object[] argsArray,
            [CanBeNull] string nativeMethodName)
        {
            // The lookup key is the native method's own name, which the PostAsync and CallAsync
            // extensions fill from CallerMemberName. This failure is thrown outside any try block,
            // so it is not wrapped again.
            if (!Methods.TryGetWebMethod(nativeMethodName, out var webMethodAttribute))
            {
                throw new WebViewWebInvocationException(
                    $"Web method for native method {nativeMethodName} is not declared.");
            }

            var webMethodName = webMethodAttribute.WebMethodName;
            var argsJson = SerializeArguments(webMethodName, argsArray);

            await InvokePostAsync(webMethodName, argsJson).ConfigureAwait(false);
        }

        [NotNull]
        [ItemNotNull]
        public async Task<T> InvokeCallAsync<T>(
            [CanBeNull] object[] argsArray,
            [CanBeNull] string nativeMethodName)
        {
            if (!Methods.TryGetWebMethod(nativeMethodName, out var webMethodAttribute))
            {
                throw new WebViewWebInvocationException(
                    $"Web method for native method {nativeMethodName} is not declared.");
            }

            var webMethodName = webMethodAttribute.WebMethodName;
            var argsJson = SerializeArguments(webMethodName, argsArray);

            // The page's value is first fetched as a string and then parsed as JSON into T, so it
            // must be JSON text to deserialize.
            var resultJson = await InvokeCallAsync<string>(webMethodName, argsJson)
                .ConfigureAwait(false);

            return DeserializeResult<T>(webMethodName, resultJson);
        }

        [CanBeNull]
        private string SerializeArguments(
            [NotNull] string webMethodName,
            [CanBeNull] object[] argsArray)
        {
            try
            {
                // A null array is sent as "[]", so the page always receives an array.
                return argsArray == null ? new JArray().ToString() : JsonConvert.SerializeObject(argsArray);
            }
            catch (Exception exc)
            {
                throw new WebViewWebInvocationException(
                    $"Failed deserializing argument array for web method {webMethodName}.", exc);
            }
        }

        [NotNull]
        public async Task InvokePostAsync(
            [CanBeNull] string webMethodName,
            [CanBeNull] string argsJson)
        {
            try
            {
                // Both values go through the same escaping before they are placed in the invokeWeb
                // call text; ExecuteAsync is used because a post ignores any return value.
                var escapedWebMethodName = webMethodName.JavaScriptEscape(true);
                var escapedArgsJson = argsJson.JavaScriptEscape(true);
                await _scriptInvoker
                    .ExecuteAsync(
                        $"window.dorvalin.invokeWeb({escapedWebMethodName}, {escapedArgsJson})")
                    .ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                throw new WebViewWebInvocationException($"Failed invoking web method {webMethodName}.", exc);
            }
        }

        [NotNull]
        [ItemCanBeNull]
        public async Task<T> InvokeCallAsync<T>(
            [CanBeNull] string webMethodName,
            [CanBeNull] string argsJson)
        {
            try
            {
                var escapedWebMethodName = webMethodName.JavaScriptEscape(true);
                var escapedArgsJson = argsJson.JavaScriptEscape(true);
                // EvaluateAsync returns the script's value as T; any failure here, including one
                // from the invoker, is rethrown as WebViewWebInvocationException.
                var result = await _scriptInvoker
                    .EvaluateAsync<T>(
                        $"window.dorvalin.invokeWeb({escapedWebMethodName}, {escapedArgsJson})")
                    .ConfigureAwait(false);

                return result;
            }
            catch (Exception exc)
            {
                throw new WebViewWebInvocationException(
                    $"Failed invoking web method {webMethodName}.", exc);
            }
        }

        [CanBeNull]
        private T DeserializeResult<T>(
            [NotNull] string webMethodName,
            [CanBeNull] string resultJson)
        {
            // A null or empty result gives default(T), which is null for reference types and zero
            // for numeric types.
            if (string.IsNullOrEmpty(resultJson))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(resultJson);
            }
            catch (Exception exc)
            {
                throw new WebViewWebInvocationException(
                    $"Failed deserializing result {resultJson} from web method {webMethodName}.", exc);
            }
        }

        #endregion

        #region --- IWebViewBridgeScript ---

        string IWebViewBridgeScript.Filename => "dorvalin.js";

        IWebRequestHandler IWebViewBridgeScript.RequestHandler => BridgeScriptRequestHandlerLazy.Value;

        [NotNull]
        private static IWebRequestHandler CreateBridgeScriptRequestHandler()
        {
            // The page script comes from the resource WebViewBridge.js tied to this type and is
            // sent as text/javascript with no charset.
            return new StaticResourceWebRequestHandler(
                typeof(WebViewBridge), "WebViewBridge.js", new ContentType("text/javascript", null));
        }

        #endregion

        #region --- WebViewBridgeMethodCollection ---

        /// <summary>
        /// A read-only pair of lookups built once by LoadMethods; nothing shown changes the maps
        /// after construction.
        /// </summary>
        private class WebViewBridgeMethodCollection
        {
            #region --- Fields ---

            [NotNull]
            private readonly IDictionary<string, InvokesWebMethodAttribute> _nativeToWeb;
            [NotNull]
            private readonly IDictionary<string, MethodInfo> _webToNative;

            #endregion

            #region --- Lifecycle ---

            public WebViewBridgeMethodCollection(
                [NotNull] IDictionary<string, InvokesWebMethodAttribute> nativeToWeb,
                [NotNull] IDictionary<string, MethodInfo> webToNative)
            {
                _nativeToWeb = nativeToWeb;
                _webToNative = webToNative;
            }

            #endregion

            #region --- Methods ---

            public bool TryGetNativeMethod(
                [CanBeNull] string webMethodName,
                [CanBeNull] out MethodInfo nativeMethodInfo)
            {
                // These are plain Dictionary lookups with the default ordinal, case-sensitive
                // string comparison, so page names must match the exposed names exactly.
                return _webToNative.TryGetValue(webMethodName, out nativeMethodInfo);
            }

            public bool TryGetWebMethod(
                [CanBeNull] string nativeMethodName,
                [CanBeNull] out InvokesWebMethodAttribute webMethodAttribute)
            {
                return _nativeToWeb.TryGetValue(nativeMethodName, out webMethodAttribute);
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// CollectArgs mirrors CollectArguments as an extension. PostAsync and CallAsync let a native
    /// method forward to the page from its own body, because CallerMemberName supplies that
    /// method's name; for example, inside Foo, webBridge.PostAsync(webBridge.CollectArgs(1, 2))
    /// posts [1,2] to the web method declared on Foo.
    /// </summary>
    public static class WebViewWebBridgeExtensions
    {
        #region --- Static Methods ---

        [NotNull]
        public static object[] CollectArgs([NotNull] this IWebViewWebBridge webBridge, [CanBeNull] params object[] args)
        {
            return args;
        }

        [NotNull]
        public static Task PostAsync(
            [NotNull] this IWebViewWebBridge webBridge,
            [CanBeNull] object[] argsArray = null,
            [CanBeNull] [CallerMemberName] string nativeMethodName = null)
        {
            return webBridge.InvokePostAsync(argsArray, nativeMethodName);
        }

        [NotNull]
        [ItemNotNull]
        public static Task<T> CallAsync<T>(
            [NotNull] this IWebViewWebBridge webBridge,
            [CanBeNull] object[] argsArray = null,
            [CanBeNull] [CallerMemberName] string nativeMethodName = null)
        {
            return webBridge.InvokeCallAsync<T>(argsArray, nativeMethodName);
        }

        #endregion
    }
}

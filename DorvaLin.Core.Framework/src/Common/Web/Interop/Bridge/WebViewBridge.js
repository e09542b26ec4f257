// Page side of the web view bridge, served to pages as "dorvalin.js" by the hosting session. window.dorvalin calls the
// native object dorvalinNative (WebViewBridge.HandlePost / HandleCall, arguments as a JSON array) and runs the page
// functions that the native side invokes through window.dorvalin.invokeWeb.
(function (global) {
    if (global.dorvalin) {
        return;
    }

    var webMethods = {};

    function argumentsJson(args) {
        return JSON.stringify(Array.prototype.slice.call(args, 1));
    }

    global.dorvalin = {
        // Makes a page function callable by the native side under the given name.
        register: function (webMethodName, webMethod) {
            webMethods[webMethodName] = webMethod;
        },
        // Calls a native method without waiting for a result.
        post: function (webMethodName) {
            global.dorvalinNative.post(webMethodName, argumentsJson(arguments));
        },
        // Calls a native method and returns its result; a native failure is thrown.
        call: function (webMethodName) {
            var response = JSON.parse(global.dorvalinNative.call(webMethodName, argumentsJson(arguments)));
            if (response.error !== undefined) {
                throw new Error(response.error);
            }
            return response.result;
        },
        invokeWeb: function (webMethodName, argsJson) {
            var webMethod = webMethods[webMethodName];
            if (!webMethod) {
                throw new Error('Web method ' + webMethodName + ' is not registered.');
            }
            return webMethod.apply(null, argsJson ? JSON.parse(argsJson) : []);
        }
    };
})(this);

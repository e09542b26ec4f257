// Page side of the web app API. The host injects this script into the page after registering the native object
// DORVALIN_DIRECT_API (WebAppSerializedApi); it defines SD_DIRECT_API, through which the page calls the native side
// and through which the native side resolves promises, invokes callbacks and reports activation changes.
(function (global) {
    if (global.SD_DIRECT_API) {
        return;
    }

    var nativeApi = global.DORVALIN_DIRECT_API;
    var promises = {};
    var nextPromiseToken = 1;
    var callbacks = {};
    var nextCallbackId = 1;
    var activationListeners = [];

    function withPromise(invoke) {
        return new Promise(function (resolve, reject) {
            var token = 'p' + (nextPromiseToken++);
            promises[token] = { resolve: resolve, reject: reject };
            invoke(token);
        });
    }

    function parse(json) {
        return json ? JSON.parse(json) : undefined;
    }

    // Values sent to the native side: functions become callbacks the native side can invoke later.
    function toNative(value) {
        if (typeof value === 'function') {
            var callbackId = nextCallbackId++;
            callbacks[callbackId] = value;
            return { type: 'callback', id: callbackId };
        }
        if (value === undefined) {
            return { type: 'undefined' };
        }
        if (Array.isArray(value)) {
            return value.map(toNative);
        }
        return value;
    }

    // Values received from the native side: tagged objects become page objects.
    function fromNative(value) {
        if (Array.isArray(value)) {
            return value.map(fromNative);
        }
        if (value === null || typeof value !== 'object') {
            return value;
        }
        switch (value.type) {
            case 'undefined':
                return undefined;
            case 'error':
                throw new Error(value.message);
            case 'interopObject':
                return createInteropObject(value);
            case 'eventRegistration':
                return {
                    unregister: function () {
                        nativeApi.unregisterEventRegistration(value.objectId, value.id);
                    }
                };
            default:
                return value;
        }
    }

    // A native object: its properties are read on access, its methods return promises of their results.
    function createInteropObject(serialized) {
        var interopObject = {};
        (serialized.properties || []).forEach(function (propertyName) {
            Object.defineProperty(interopObject, propertyName, {
                enumerable: true,
                get: function () {
                    return fromNative(parse(nativeApi.getPropertyValue(serialized.id, propertyName)));
                }
            });
        });
        (serialized.methods || []).forEach(function (methodName) {
            interopObject[methodName] = function () {
                var argumentsJson = JSON.stringify(toNative(Array.prototype.slice.call(arguments)));
                return withPromise(function (token) {
                    nativeApi.invokeMethodWithPromise(serialized.id, methodName, argumentsJson, token);
                }).then(function (resultJson) {
                    return fromNative(parse(resultJson));
                });
            };
        });
        return interopObject;
    }

    global.SD_DIRECT_API = {
        hasCapability: function (capabilityId) {
            return nativeApi.hasCapability(capabilityId);
        },
        // The raw property text, e.g. "true" for "restEnabled".
        getProperty: function (propertyName) {
            return nativeApi.getProperty(propertyName);
        },
        // A property the native side hands out as a value or object (e.g. "Context.primaryDataObject", "State",
        // "Settings", "InputDevices").
        getObject: function (propertyName) {
            return fromNative(parse(nativeApi.getProperty(propertyName)));
        },
        setProperty: function (propertyName, value) {
            nativeApi.setProperty(propertyName, String(value));
        },
        showDialog: function (title, message, style, buttons) {
            var buttonsArePreset = typeof buttons === 'string';
            return withPromise(function (token) {
                nativeApi.showDialog(title, message, style, buttonsArePreset ? buttons : JSON.stringify(buttons), buttonsArePreset, token);
            });
        },
        reload: function () {
            nativeApi.reload();
        },
        navigate: function (navigationParams) {
            return withPromise(function (token) {
                nativeApi.navigate(JSON.stringify(navigationParams), token);
            });
        },
        navigateHome: function () {
            nativeApi.navigateHome();
        },
        navigateBack: function () {
            nativeApi.navigateBack();
        },
        urlChanged: function (url) {
            nativeApi.urlChanged(url);
        },
        fetch: function (request) {
            return withPromise(function (token) {
                nativeApi.fetch(token, JSON.stringify(request));
            }).then(parse);
        },
        openSearch: function (objectTypeName, query) {
            return withPromise(function (token) {
                nativeApi.openSearch(token, objectTypeName, JSON.stringify(query || {}));
            }).then(parse);
        },
        requestResize: function (width, height) {
            nativeApi.requestResize(width, height);
        },
        ActivationService: {
            addListener: function (listener) {
                activationListeners.push(listener);
                nativeApi.setProperty('ActivationService.enabled', 'true');
            },
            _notify: function (isActive) {
                activationListeners.forEach(function (listener) {
                    listener(isActive);
                });
            }
        },
        _resolvePromise: function (token, result) {
            var promise = promises[token];
            delete promises[token];
            if (promise) {
                promise.resolve(result);
            }
        },
        _rejectPromise: function (token, error) {
            var promise = promises[token];
            delete promises[token];
            if (promise) {
                promise.reject(new Error(error));
            }
        },
        _invokeCallback: function (callbackId, argumentsJson) {
            var callback = callbacks[callbackId];
            if (callback) {
                callback.apply(null, fromNative(parse(argumentsJson)) || []);
            }
        }
    };
})(this);

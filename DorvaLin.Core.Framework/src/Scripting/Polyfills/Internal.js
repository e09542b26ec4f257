// Internal helpers the native side of the script context calls (ScriptGlobals.Internal): iterator properties of
// native objects, promises settled from native tasks, the queue of deferred calls (promise reactions) that is run
// after each evaluation, and waiting for the promises still pending.
// The script context may run this from inside another call, where a var would stay local: the global is set directly.
(function (global) {
    global.__Internal = (function () {
        var deferredCalls = [];
        var pendingPromises = {};
        var pendingCount = 0;
        var nextToken = 1;
        var allSettledCompletions = [];

        function updatePending() {
            global.__HasPendingPromises = pendingCount > 0;
            if (pendingCount === 0) {
                var completions = allSettledCompletions;
                allSettledCompletions = [];
                for (var i = 0; i < completions.length; i++) {
                    completions[i].setResult();
                }
            }
        }

        function executeDeferred() {
            while (deferredCalls.length > 0) {
                deferredCalls.shift()();
            }
        }

        function settle(token, settleAction) {
            var entry = pendingPromises[token];
            if (!entry) {
                return;
            }
            delete pendingPromises[token];
            pendingCount--;
            settleAction(entry);
            executeDeferred();
            updatePending();
        }

        function defineProperty(target, name, value) {
            Object.defineProperty(target, name, { value: value, enumerable: false, configurable: true, writable: true });
        }

        return {
            defer: function (call) {
                deferredCalls.push(call);
            },
            defineIteratorProperty: function (target, iteratorFunction) {
                defineProperty(target, Symbol.iterator, iteratorFunction);
            },
            defineAsyncIteratorProperty: function (target, iteratorFunction) {
                defineProperty(target, Symbol.asyncIterator, iteratorFunction);
            },
            executeDeferred: executeDeferred,
            createPromise: function () {
                var token = nextToken++;
                var entry = {};
                entry.promise = new Promise(function (resolve, reject) {
                    entry.resolve = resolve;
                    entry.reject = reject;
                });
                pendingPromises[token] = entry;
                pendingCount++;
                updatePending();
                return { token: token, promise: entry.promise };
            },
            resolvePromise: function (token, value) {
                settle(token, function (entry) { entry.resolve(value); });
            },
            rejectPromise: function (token, error) {
                settle(token, function (entry) { entry.reject(error); });
            },
            awaitPromise: function (promise, completion) {
                promise.then(function (value) { completion.setResult(value); }, function (error) { completion.setError(error); });
                executeDeferred();
            },
            awaitAllPendingPromises: function (completion) {
                allSettledCompletions.push(completion);
                updatePending();
            },
            reset: function () {
                deferredCalls = [];
            }
        };
    })();
})(Function('return this')());

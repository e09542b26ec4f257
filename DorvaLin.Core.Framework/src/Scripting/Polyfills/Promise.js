// Promise for engines without one. Reactions run as deferred calls of __Internal, which the script context runs after
// each evaluation and after a native task settles a promise.
// The script context may run this from inside another call, where a var would stay local: the global is set directly.
(function (global) {
    var PENDING = 0, FULFILLED = 1, REJECTED = 2;

    function isThenable(value) {
        return value !== null && (typeof value === 'object' || typeof value === 'function') && typeof value.then === 'function';
    }

    function Promise(executor) {
        var self = this;
        self._state = PENDING;
        self._value = undefined;
        self._reactions = [];

        var settled = false;
        function resolve(value) {
            if (settled) return;
            settled = true;
            resolveWith(self, value);
        }
        function reject(reason) {
            if (settled) return;
            settled = true;
            settle(self, REJECTED, reason);
        }
        try {
            executor(resolve, reject);
        } catch (error) {
            reject(error);
        }
    }

    function resolveWith(promise, value) {
        if (value === promise) {
            settle(promise, REJECTED, new TypeError('A promise cannot be resolved with itself.'));
        } else if (isThenable(value)) {
            var called = false;
            try {
                value.then(function (result) {
                    if (called) return;
                    called = true;
                    resolveWith(promise, result);
                }, function (reason) {
                    if (called) return;
                    called = true;
                    settle(promise, REJECTED, reason);
                });
            } catch (error) {
                if (!called) {
                    called = true;
                    settle(promise, REJECTED, error);
                }
            }
        } else {
            settle(promise, FULFILLED, value);
        }
    }

    function settle(promise, state, value) {
        if (promise._state !== PENDING) return;
        promise._state = state;
        promise._value = value;
        var reactions = promise._reactions;
        promise._reactions = null;
        for (var i = 0; i < reactions.length; i++) {
            schedule(promise, reactions[i]);
        }
    }

    function schedule(promise, reaction) {
        __Internal.defer(function () {
            var handler = promise._state === FULFILLED ? reaction.onFulfilled : reaction.onRejected;
            if (typeof handler !== 'function') {
                if (promise._state === FULFILLED) reaction.resolve(promise._value); else reaction.reject(promise._value);
                return;
            }
            try {
                reaction.resolve(handler(promise._value));
            } catch (error) {
                reaction.reject(error);
            }
        });
    }

    Promise.prototype.then = function (onFulfilled, onRejected) {
        var self = this;
        return new Promise(function (resolve, reject) {
            var reaction = { onFulfilled: onFulfilled, onRejected: onRejected, resolve: resolve, reject: reject };
            if (self._state === PENDING) {
                self._reactions.push(reaction);
            } else {
                schedule(self, reaction);
            }
        });
    };

    Promise.prototype['catch'] = function (onRejected) {
        return this.then(undefined, onRejected);
    };

    Promise.resolve = function (value) {
        if (value instanceof Promise) return value;
        return new Promise(function (resolve) { resolve(value); });
    };

    Promise.reject = function (reason) {
        return new Promise(function (resolve, reject) { reject(reason); });
    };

    Promise.all = function (values) {
        return new Promise(function (resolve, reject) {
            var results = [];
            var remaining = values.length;
            if (remaining === 0) {
                resolve(results);
                return;
            }
            for (var i = 0; i < values.length; i++) {
                (function (index) {
                    Promise.resolve(values[index]).then(function (value) {
                        results[index] = value;
                        if (--remaining === 0) resolve(results);
                    }, reject);
                })(i);
            }
        });
    };

    global.Promise = Promise;
})(Function('return this')());

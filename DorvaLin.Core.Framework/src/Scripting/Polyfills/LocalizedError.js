// An error whose localizedMessage the app shows to the user (a script error with it becomes a ScriptLocalizedException).
// The script context may run this from inside another call, where a var would stay local: the global is set directly.
(function (global) {
    function LocalizedError(localizedMessage, message) {
        this.name = 'LocalizedError';
        this.localizedMessage = localizedMessage;
        this.message = message === undefined ? localizedMessage : message;
    }
    LocalizedError.prototype = Object.create(Error.prototype);
    LocalizedError.prototype.constructor = LocalizedError;
    global.LocalizedError = LocalizedError;
})(Function('return this')());

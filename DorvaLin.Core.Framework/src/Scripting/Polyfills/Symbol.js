// Symbol for engines without one (ScriptContextBase loads it only then): symbols are unique property-name strings,
// and the well-known iterator symbols are fixed names, so objects can carry iterator properties.
// The script context may run this from inside another call, where a var would stay local: the global is set directly.
(function (global) {
    var nextId = 0;

    function Symbol(description) {
        return '@@' + (description === undefined ? '' : String(description)) + '@' + (nextId++);
    }

    var registry = {};
    Symbol['for'] = function (key) {
        key = String(key);
        if (!registry.hasOwnProperty(key)) {
            registry[key] = Symbol(key);
        }
        return registry[key];
    };
    Symbol.iterator = '@@iterator';
    Symbol.asyncIterator = '@@asyncIterator';

    global.Symbol = Symbol;
})(Function('return this')());

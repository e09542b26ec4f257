// Module loader of the script context: _define registers a module (AMD form: optional id, dependency ids, factory)
// and _require returns a module's exports, loading it through __ModuleLoader.getModule on first use. A module the
// app provides as source is evaluated with _define in scope (an anonymous _define there names the module being
// loaded); one provided as a native object is its own exports; a pending one comes back as its promise.
// The script context may run this from inside another call, where a var would stay local: the globals are set directly.
(function (global) {
    var definitions = {};
    var modules = {};
    var loadingIds = [];

    function define(id, dependencyIds, factory) {
        if (typeof id !== 'string') {
            factory = dependencyIds;
            dependencyIds = id;
            id = loadingIds[loadingIds.length - 1];
        }
        if (!(dependencyIds instanceof Array)) {
            factory = dependencyIds;
            dependencyIds = [];
        }
        definitions[id] = { dependencyIds: dependencyIds, factory: factory };
        delete modules[id];
    }

    function instantiate(id, definition) {
        var module = { id: id, exports: {} };
        modules[id] = module;
        var dependencies = definition.dependencyIds.map(function (dependencyId) {
            if (dependencyId === 'require') return require;
            if (dependencyId === 'exports') return module.exports;
            if (dependencyId === 'module') return module;
            return require(dependencyId);
        });
        var result = typeof definition.factory === 'function'
            ? definition.factory.apply(null, dependencies)
            : definition.factory;
        if (result !== undefined) {
            module.exports = result;
        }
        return module.exports;
    }

    function require(id, callback) {
        if (id instanceof Array) {
            var required = id.map(function (requiredId) { return require(requiredId); });
            if (typeof callback === 'function') {
                return callback.apply(null, required);
            }
            return required;
        }
        if (modules.hasOwnProperty(id)) {
            return modules[id].exports;
        }
        if (!definitions.hasOwnProperty(id)) {
            var provided = __ModuleLoader.getModule(id);
            if (typeof provided !== 'string') {
                modules[id] = { id: id, exports: provided };
                return provided;
            }
            loadingIds.push(id);
            try {
                Function('_define', '_require', provided)(define, require);
            } finally {
                loadingIds.pop();
            }
            if (!definitions.hasOwnProperty(id)) {
                throw new Error('Module ' + id + ' defines nothing.');
            }
        }
        return instantiate(id, definitions[id]);
    }

    global._define = define;
    global._require = require;
})(Function('return this')());

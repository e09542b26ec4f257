/*
 * Holds the string names that scripts and host code share: the global object's alias and
 * reference, a pending-promise flag, an internal helper object with its function and result-field
 * names, the module loader's functions, and a builder for translation module ids.
 */
namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// Defines global script objects.
    /// </summary>
    public static class ScriptGlobals
    {
        /// <summary>
        /// The alias for the global object.
        /// </summary>
        public const string GlobalAlias = "__Global";

        /// <summary>
        /// A reference to the global object (in any code).
        /// </summary>
        public const string GlobalThis = "globalThis";

        /// <summary>
        /// The name of the global flag for pending promises.
        /// </summary>
        public const string HasPendingPromises = "__HasPendingPromises";

        /// <summary>
        /// Appends a fixed suffix to the app id, so "app" becomes "app/translations"; a null appId
        /// gives "/translations".
        /// </summary>
        public static string TranslationModuleId(string appId) => appId + "/translations";

        /// <summary>
        /// The names under the internal helper object, whose own global name is Object.
        /// </summary>
        public static class Internal
        {
            public const string Object = "__Internal";

            public const string DefineIteratorPropertyFunction = "defineIteratorProperty";
            public const string DefineAsyncIteratorPropertyFunction = "defineAsyncIteratorProperty";
            public const string ExecuteDeferredFunction = "executeDeferred";

            public const string CreatePromise = "createPromise";
            public const string ResolvePromise = "resolvePromise";
            public const string RejectPromise = "rejectPromise";
            public const string AwaitPromise = "awaitPromise";

            public const string AwaitAllPendingPromises = "awaitAllPendingPromises";

            public const string Reset = "reset";

            /// <summary>
            /// The field names inside a promise result: its token and the promise itself.
            /// </summary>
            public static class PromiseResult
            {
                public const string Token = "token";
                public const string Promise = "promise";
            }
        }

        /// <summary>
        /// The names of the module loader's require and define functions.
        /// </summary>
        public static class ModuleLoader
        {
            public const string Require = "_require";
            public const string Define = "_define";
        }
    }
}

/*
 * Runs parsed scripts in one engine-backed global scope that is set up on the first evaluation.
 * Polyfills, the base and repository libraries, built-in script objects and data context items are
 * registered as globals, most of them as lazy factories. Subclasses supply the engine through the
 * abstract members. This base fixes the order of each run: define temporary "$" variables, enter
 * the instance cache session, evaluate, run deferred calls, unwrap the result and wait for pending
 * work. Then it resets internal state, drops globals the run added and leaves the session. Data
 * context events keep "$"-prefixed globals in step with the items until OnUnload detaches them.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;
using DorvaLin.Core.Framework.Scripting.ScriptedField;

namespace DorvaLin.Core.Framework.Scripting
{
    public abstract class ScriptContextBase<TScriptValueType, TScriptSourceType> : IScriptContext<TScriptValueType, TScriptSourceType>
    {
        #region Constants

        /// <summary>
        /// Resource namespace given to ReadResourceStream together with a file name to load the
        /// embedded polyfill scripts; the library and module constants below are used the same way.
        /// </summary>
        private const string POLYFILL_NAMESPACE = "Scripting.Polyfills";

        private const string LIBRARY_NAMESPACE = "Scripting.Library";

        private const string MODULES_NAMESPACE = "Scripting.Modules";

        #endregion

        #region Fields

        private static readonly ILogger Logger = LogManager.Get("ScriptContext");

        private readonly ISession _session;
        private readonly IGlobalScriptLibraryRepository _globalScriptLibraryRepository;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
        private readonly IScriptModuleRepository _scriptModuleRepository;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        /// <summary>
        /// Names of lazy globals whose factories have actually run. It is filled by
        /// RegisterInitializedLazyGlobalObject and never cleared in this class, so it carries over
        /// between evaluations of the same context.
        /// </summary>
        private readonly HashSet<string> _initializedLazyGlobalObjects = new HashSet<string>();

        /// <summary>
        /// Guards the one-time Initialize call in CheckInitialize; _initialized is only set after
        /// Initialize returns without throwing.
        /// </summary>
        private readonly object _initializeLock = new object();
        private bool _initialized;

        #endregion

        #region Properties

        protected abstract void InitializeGlobalObjectAlias();

        protected abstract Task WaitForScriptCompletionAsync();

        protected abstract TScriptValueType Evaluate(TScriptSourceType scriptSource);

        protected abstract void ExecuteGlobalFunction(string objectName, string functionName, params object[] arguments);

        protected abstract HashSet<string> GetGlobalProperties();

        protected abstract void RemoveGlobalProperty(string globalPropertyName);

        protected abstract bool HasGlobalProperty(string globalPropertyName);

        public abstract TScriptSourceType ParseScript(string source, bool isUserScript);

        protected abstract object UnboxScriptValue(TScriptValueType scriptValue);

        /// <summary>
        /// The Inject helpers below never pass a raw factory to these members; each wraps it so the
        /// global name is recorded in _initializedLazyGlobalObjects when the factory runs.
        /// </summary>
        protected abstract void DefineLazyGlobalObject(string globalObjectName, Func<TScriptSourceType> sourceFactory);

        protected abstract void DefineLazyGlobalObjects(string[] globalObjectNames, Func<TScriptSourceType> sourceFactory);

        protected abstract void DefineLazyGlobalObject(string globalObjectName, Func<ScriptObjectBase> objectFactory);

        protected abstract void DefineGlobalObject(string globalObjectName, object globalObjectValue);

        protected abstract void UndefineGlobalObject(string globalObjectName);

        protected IScriptObjectInstanceCache ObjectInstanceCache { get; }

        /// <summary>
        /// True from the start of EvaluateAsync until its outer finally block; ScriptInstanceBase
        /// reads it to avoid reentering a busy context.
        /// </summary>
        public bool IsExecuting { get; private set; }

        /// <summary>
        /// Holds the options of the running evaluation and goes back to default when it ends.
        /// </summary>
        public ScriptExecutionOptions Options { get; private set; }

        public IScriptDataContext DataContext { get; }

        public string InAppId { get; }

        public ScriptOptionalFeatures OptionalFeatures { get; }


        #endregion

        #region Constructors

        protected ScriptContextBase(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository,
            IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository, IScriptModuleRepository scriptModuleRepository,
            IInAppDefinitionRepository inAppDefinitionRepository,
            string inAppId, IScriptDataContext dataContext, IScriptObjectInstanceCache scriptObjectInstanceCache,
            ScriptOptionalFeatures optionalFeatures)
        {
            _session = session;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _globalScriptLibraryRepository = globalScriptLibraryRepository;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            _scriptModuleRepository = scriptModuleRepository;

            InAppId = inAppId;
            DataContext = dataContext;
            ObjectInstanceCache = scriptObjectInstanceCache;
            OptionalFeatures = optionalFeatures;

            // Hook up data context add/remove notifications
            DataContext.Added += OnContextItemAdded;
            DataContext.Removed += OnContextItemRemoved;
        }

        /// <summary>
        /// Order matters: aliases come first, then polyfills, Base.js and the other libraries, then
        /// the user, session and permission objects, with data context items last. Only the
        /// polyfill step catches its own exceptions, so a failure in any later step propagates out
        /// of the first evaluation.
        /// </summary>
        private void Initialize()
        {
            InitializeGlobalObjectAlias();
            InitializePolyfills();
            InitializeLibraries();
            InitializeUser();
            InitializeSession();
            InitializePermissions();
            InitializeDataContext();
        }

        /// <summary>
        /// Called at the start of each evaluation. The first call runs Initialize under the lock
        /// and later calls return at once. If Initialize throws, the flag stays false and the next
        /// evaluation runs every step again from the beginning.
        /// </summary>
        private void CheckInitialize()
        {
            lock (_initializeLock)
            {
                if (_initialized)
                {
                    return;
                }

                Initialize();
                _initialized = true;
            }
        }

        private void InitializePolyfills()
        {
            // A failure here is logged and swallowed so library initialization still runs.
            try
            {
                // Only inject Symbol polyfill when no Symbol exists. ES5 engines and some ES6 engines miss Symbol.
                if (!HasGlobalProperty("Symbol"))
                {
                    InjectLazyGlobalSource("Symbol", () => ParseScript(POLYFILL_NAMESPACE, "Symbol.js"));
                }
                // Always inject internal object on initialize, that has the logic for deferring calls, etc.
                InjectLazyGlobalSource("__Internal", () => ParseScript(POLYFILL_NAMESPACE, "Internal.js"));
                // Always inject promise object on initialize, for user-defined promises, will be polyfilled by embedded
                // javascript object that lazy loads the underlying promise library.
                InjectLazyGlobalSource("Promise", () => ParseScript(POLYFILL_NAMESPACE, "Promise.js"));
            }
            catch (Exception e)
            {
                Logger.Error("Failed to initialize polyfills", e);
            }
        }

        private void InitializeLibraries()
        {
            // First initialize the base library, which initializes the infrastructure for the other libraries. When
            // definitions of the other libraries register the standard properties, the base library has ensured that
            // the basic types are already in place.
            Evaluate(ParseScript(LIBRARY_NAMESPACE, "Base.js"));

            // Register user-defined script libraries from repository
            var processed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Libraries without a global object name are evaluated now in the shared scope.
            // Libraries with one are registered as lazy globals, so the factory parses their
            // source instead.
            foreach (var library in _globalScriptLibraryRepository.Libraries)
            {
                if (string.IsNullOrEmpty(library.GlobalObjectName))
                {
                    Evaluate(ParseScript(library.Source, false));
                }
                else
                {
                    InjectLazyGlobalLibrarySource(library);
                }

                // processed compares names case-insensitively and is only consulted for the
                // built-in dates library.
                processed.Add(library.Name);
            }

            // Register the dates library
            if (!processed.Contains("dates.js"))
            {
                // A repository library named "dates.js" in any letter case replaces this built-in.
                // For example, a library with Name "Dates.JS" puts that name in processed, and
                // this object is not registered.
                InjectLazyGlobalObject(() => new DatesScriptObject());
            }

            // Register standard libraries
            InjectLazyGlobalObject(() => new MonitoringScriptObject());
            // The factory captures InAppId, so translations refer to the app this context was
            // created for.
            InjectLazyGlobalObject(() => new TranslationScriptObject(_inAppDefinitionRepository, InAppId));

            // Register scripted field object
            if(OptionalFeatures.HasFlag(ScriptOptionalFeatures.ScriptedFields))
            {
                // Only registered when the ScriptedFields flag is set in the optional features
                // given to the constructor; the Validation block below works the same way.
                InjectLazyGlobalObject(() => new ScriptedFieldObject());
            }

            // Register module loader scipt object
            InjectLazyGlobalObject(() => new ModuleLoaderScriptObject(_scriptModuleRepository));
            // One lazy definition covers both names, and the wrapper marks both as initialized
            // when the factory runs.
            InjectLazyGlobalSource(new[] {"_define", "_require"}, () => ParseScript(MODULES_NAMESPACE, "Modules.js"));

            // Register validation functionality to be used from validation scripts
            if (OptionalFeatures.HasFlag(ScriptOptionalFeatures.Validation))
            {
                InjectLazyGlobalObject(() => new ValidationScriptObject());
            }
        }

        private void InitializeUser()
        {
            // The factory, not this method, calls UserScriptObject.Create, so the session and
            // permission owner repository are read when that factory runs.
            InjectLazyGlobalObject(() => UserScriptObject.Create(_session, _corePermissionOwnerRepository));
        }

        private void InitializeSession()
        {
            // Register session script object
            InjectLazyGlobalObject(() => new SessionScriptObject());
        }

        private void InitializePermissions()
        {
            // The global name comes from the GlobalScriptObjectAttribute on
            // GlobalScriptPermissionObject; the owner object is built inside the same factory
            // call.
            InjectLazyGlobalObject(() => new GlobalScriptPermissionObject(
                new GlobalScriptPermissionOwnerObject(_corePermissionOwnerRepository, _scriptPermissionOwnerFactory)));
        }

        private void InitializeDataContext()
        {
            // Only items present at first initialization are defined here; items added later
            // arrive through OnContextItemAdded.
            foreach (var item in DataContext.ContextItems)
            {
                DefineContextItem(item);
            }
        }

        /// <summary>
        /// A removed item's global is overwritten with ScriptValues.Undefined rather than removed
        /// through RemoveGlobalProperty.
        /// </summary>
        private void OnContextItemRemoved(object sender, Data.Context.Items.IScriptDataContextItem contextItem)
        {
            // Undefine global object
            DefineGlobalObject("$" + contextItem.Name, ScriptValues.Undefined);
        }

        /// <summary>
        /// Runs whenever the data context raises Added, even before the first evaluation has
        /// initialized the context. In that case InitializeDataContext later defines the same item
        /// again along with the rest.
        /// </summary>
        private void OnContextItemAdded(object sender, Data.Context.Items.IScriptDataContextItem contextItem)
        {
            // Register context item script object
            DefineContextItem(contextItem);
        }

        /// <summary>
        /// The global name is always "$" plus the item name. An unavailable item gets that name
        /// bound to undefined, so a stale script object is not left behind.
        /// </summary>
        private void DefineContextItem(Data.Context.Items.IScriptDataContextItem contextItem)
        {
            if (contextItem.Available)
            {
                // Define global context object
                InjectLazyGlobalObject("$" + contextItem.Name, () => contextItem.CreateScriptObject(this));
            }
            else
            {
                // Undefine global object
                DefineGlobalObject("$" + contextItem.Name, ScriptValues.Undefined);
            }
        }

        /// <summary>
        /// Detaches from the data context so its events stop redefining globals here, then forwards
        /// the unload to the data context itself. The engine's globals are left as they are.
        /// </summary>
        public virtual void OnUnload()
        {
            if (DataContext != null)
            {
                // Unhook data context add/remove notifications
                DataContext.Added -= OnContextItemAdded;
                DataContext.Removed -= OnContextItemRemoved;

                // Notify script data context of unload
                DataContext.OnUnload();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns at once with a ScriptResult wrapping the task. EvaluateAsync runs synchronously
        /// up to its first await that does not complete, so initialization and evaluation happen on
        /// the calling thread.
        /// </summary>
        public ScriptResult<TReturnValueType> Evaluate<TReturnValueType>(TScriptSourceType scriptSource, ScriptExecutionOptions options = default)
        {
            return new ScriptResult<TReturnValueType>(EvaluateAsync<TReturnValueType>(scriptSource, options));
        }

        private async Task<T> EvaluateAsync<T>(TScriptSourceType scriptSource, ScriptExecutionOptions options)
        {
            // Set before initialization so a nested call made during this run, including during
            // Initialize, sees the context as busy.
            IsExecuting = true;
            Options = options;

            try
            {
                // The global snapshot is taken after initialization but before the temporary
                // variables are defined. Any "$" name they add that was not already a global
                // therefore counts as new and is removed in the finally block below.
                CheckInitialize();

                // Get (initial) global properties
                var globalProperties = GetGlobalProperties();

                // Define (overridable) global objects
                DefineTemporaryGlobalVariables(options.TemporaryGlobalVariables);

                // Enter object instance cache session. This makes sure that everytime the same object instance is
                // retrieved while in the session. By extension everytime the same type or extension type is
                // getting instantiated, getting a constructor setup in between use in the same object tree.
                ObjectInstanceCache.EnterSession();

                // The inner finally only runs once the cache session has been entered. If
                // initialization or defining the temporary variables throws, only the outer
                // finally runs.
                try
                {
                    // Run action
                    var scriptValue = Evaluate(scriptSource);

                    // Execute (deferred) functions that might be the result of the script actions
                    ExecuteDeferredCalls();

                    // Deferred calls run before the value is converted, so their effects are in
                    // place when the result is read.
                    var result = ConvertResult<T>(UnboxScriptValue(scriptValue));

                    // Extract script result
                    T returnValue;
                    // TryGet supplies a value that is already available; otherwise GetAsync is
                    // awaited before waiting for the remaining script work.
                    if (!result.TryGet(out returnValue))
                    {
                        returnValue = await result.GetAsync();
                    }

                    // Awaint all deferred/triggered (async) script calls
                    await WaitForScriptCompletionAsync();

                    // Return result
                    return returnValue;
                }
                finally
                {
                    // Reset script state
                    ResetScriptState();

                    // Remove properties that have been added as a result of executing scripts
                    RemoveNewGlobalProperties(globalProperties);

                    // Cleanup, exit script object instance cache session
                    ObjectInstanceCache.LeaveSession();
                }
            }
            finally
            {
                // Remove temporary options
                Options = default;

                IsExecuting = false;
            }
        }

        /// <summary>
        /// Each key is exposed as "$" plus the key: a pair ("count", 5) becomes the global "$count"
        /// holding 5 for this run.
        /// </summary>
        private void DefineTemporaryGlobalVariables(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            foreach (var parameter in parameters)
            {
                DefineGlobalObject("$" + parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// Skipping this when __Internal was never loaded avoids forcing Internal.js to be parsed
        /// for a script that never deferred anything.
        /// </summary>
        private void ExecuteDeferredCalls()
        {
            // Check if with polyfill initialized object called Internal, that allows script code to defer
            // calls. See Internal.js.
            if (!IsLazyGlobalObjectInitialized("__Internal")) return;

            ExecuteGlobalFunction("__Internal", "executeDeferred");
        }

        /// <summary>
        /// This runs from the finally block, so the reset also happens after a failed evaluation,
        /// again only if __Internal was loaded.
        /// </summary>
        private void ResetScriptState()
        {
            // Check if with polyfill initialized object called Internal, that allows script code to defer
            // calls. See Internal.js.
            if (!IsLazyGlobalObjectInitialized("__Internal")) return;

            ExecuteGlobalFunction("__Internal", "reset");
        }

        /// <summary>
        /// Equal counts are taken as no additions, and the comparison is skipped. Otherwise every
        /// name missing from the snapshot is removed: a snapshot of 40 names and 42 afterwards
        /// removes the 2 new ones.
        /// </summary>
        private void RemoveNewGlobalProperties(HashSet<string> previousGlobalProperties)
        {
            // Read global properties, any unknown added globals can now be safely removed again
            var newGlobalProperties = GetGlobalProperties();
            if (newGlobalProperties.Count == previousGlobalProperties.Count) return;

            // Remove all new (or renewed) global variables
            var added = newGlobalProperties.Where(propertyName => !previousGlobalProperties.Contains(propertyName));
            foreach (var propertyName in added)
            {
                RemoveGlobalProperty(propertyName);
            }
        }

        /// <summary>
        /// Reads the embedded resource for the namespace and file from the assembly that declares
        /// IScriptContext and parses it as a non-user script; the ?. passes on a null source when
        /// the stream is null.
        /// </summary>
        private TScriptSourceType ParseScript(string relativeNamespace, string fileName)
        {
            var source = typeof(IScriptContext).GetTypeInfo().Assembly.ReadResourceStream(relativeNamespace, fileName)?.AsString();
            return ParseScript(source, false);
        }

        private ScriptResult<TValueType> ConvertResult<TValueType>(object objectValue)
        {
            return ScriptValueConverter.ConvertResult<TValueType>(objectValue);
        }

        /// <summary>
        /// The library source is parsed only when the factory runs, and then its global name is
        /// marked as initialized.
        /// </summary>
        internal void InjectLazyGlobalLibrarySource(GlobalScriptLibrary library)
        {
            DefineLazyGlobalObject(library.GlobalObjectName, () =>
            {
                var source = ParseScript(library.Source, false);

                RegisterInitializedLazyGlobalObject(library.GlobalObjectName);

                return source;
            });
        }

        /// <summary>
        /// The name is recorded after the factory returns, so a factory that throws leaves it
        /// unregistered, and the deferred-call and reset steps keep skipping it.
        /// </summary>
        internal void InjectLazyGlobalSource(string globalObjectName, Func<TScriptSourceType> sourceFactory)
        {
            DefineLazyGlobalObject(globalObjectName, () =>
            {
                var source = sourceFactory.Invoke();

                RegisterInitializedLazyGlobalObject(globalObjectName);

                return source;
            });
        }

        internal void InjectLazyGlobalSource(string[] globalObjectNames, Func<TScriptSourceType> sourceFactory)
        {
            DefineLazyGlobalObjects(globalObjectNames, () =>
            {
                var objectValue = sourceFactory.Invoke();

                RegisterInitializedLazyGlobalObjects(globalObjectNames);

                return objectValue;
            });
        }

        /// <summary>
        /// The global name comes from GlobalScriptObjectAttribute on the type argument. A type
        /// without the attribute, or with an empty name, is silently not registered.
        /// </summary>
        internal void InjectLazyGlobalObject<TScriptObjectType>(Func<TScriptObjectType> factoryMethod)
            where TScriptObjectType : ScriptObjectBase
        {
            var alias = typeof(TScriptObjectType).GetTypeInfo().GetCustomAttribute<GlobalScriptObjectAttribute>()?.GlobalObjectName;
            if (string.IsNullOrEmpty(alias)) return;

            InjectLazyGlobalObject(alias, factoryMethod);
        }

        /// <summary>
        /// Used directly for data context items, whose global names are built from the item name
        /// rather than from an attribute.
        /// </summary>
        internal void InjectLazyGlobalObject<TScriptObjectType>(string globalObjectName, Func<TScriptObjectType> factoryMethod)
            where TScriptObjectType : ScriptObjectBase
        {
            DefineLazyGlobalObject(globalObjectName, () =>
            {
                var scriptObject = factoryMethod.Invoke();

                RegisterInitializedLazyGlobalObject(globalObjectName);

                return scriptObject;
            });
        }

        private void RegisterInitializedLazyGlobalObjects(string[] globalObjectNames)
        {
            foreach (var globalObjectName in globalObjectNames)
            {
                RegisterInitializedLazyGlobalObject(globalObjectName);
            }
        }

        /// <summary>
        /// Null or empty names are ignored and never enter the set.
        /// </summary>
        private void RegisterInitializedLazyGlobalObject(string globalObjectName)
        {
            if (string.IsNullOrEmpty(globalObjectName)) return;

            _initializedLazyGlobalObjects.Add(globalObjectName);
        }

        /// <summary>
        /// True only once the factory for that name has run in this context, not merely once the
        /// global has been defined.
        /// </summary>
        private bool IsLazyGlobalObjectInitialized(string globalObjectName)
        {
            return _initializedLazyGlobalObjects.Contains(globalObjectName);
        }

        #endregion
    }
}

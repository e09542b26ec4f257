/*
 * Runs scripts against an engine-neutral global scope: subclasses supply the engine primitives
 * through the abstract members, and this class decides what goes into that scope and when. On the
 * first evaluation it defines polyfills, libraries, user, session, permission and data-context
 * globals, most of them lazily. Each lazy factory records its name in
 * _initializedLazyGlobalObjects only when the engine calls it, which is how the __Internal hooks
 * know whether they can be called. Evaluations run one at a time behind a semaphore, or on a clone
 * after a one-minute wait. Each run snapshots the global names, defines temporary "$" variables,
 * evaluates, converts the result, then resets state and removes any globals added during the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;
using DorvaLin.Core.Framework.Scripting.ScriptedField;

namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// Base for implmentations of <see cref="IScriptContext"/>.
    /// You could use this class to implement a script context based on ChakraCore,
    /// based on Jint, based on ClearScript or something different.
    /// </summary>
    /// <remarks>
    /// Different sessions are distinguished by set objects and <see cref="ScriptExecutionOptions"/>.
    ///
    /// You should never access the script engine (Jint Engine or Chakra Runtime) directly
    /// but only using the methods defined in this class which will be implemented accordingly.
    /// </remarks>
    public abstract class ScriptContextBase<TNativeScriptValue> : ScriptContextBase, IScriptContext, IDisposable, IScriptExecutionOptionsProvider
    {
        /// <summary>
        /// Relative namespaces of embedded script resources, resolved by
        /// ParseScript(relativeNamespace, fileName) against the assembly that declares
        /// IScriptContext.
        /// </summary>
        private const string POLYFILL_NAMESPACE = "Scripting.Polyfills";
        private const string LIBRARY_NAMESPACE = "Scripting.Library";
        private const string MODULES_NAMESPACE = "Scripting.Modules";

        /// <summary>
        /// Gets the session which this context belongs to.
        /// </summary>
        protected readonly ISession Session;

        /// <summary>
        /// Gets an object of type <see cref="IGlobalScriptLibraryRepository"/>.
        /// </summary>
        protected readonly IGlobalScriptLibraryRepository GlobalScriptLibraryRepository;

        /// <summary>
        /// Gets an object of type <see cref="ICorePermissionOwnerRepository"/>.
        /// </summary>
        protected readonly ICorePermissionOwnerRepository CorePermissionOwnerRepository;

        /// <summary>
        /// Gets an object of type <see cref="IScriptPermissionOwnerFactory"/>.
        /// </summary>
        protected readonly IScriptPermissionOwnerFactory ScriptPermissionOwnerFactory;

        /// <summary>
        /// Gets an object of type <see cref="IScriptModuleRepository"/>.
        /// </summary>
        protected readonly IScriptModuleRepository ScriptModuleRepository;

        /// <summary>
        /// Gets an object of type <see cref="IInAppDefinitionRepository"/>.
        /// </summary>
        protected readonly IInAppDefinitionRepository InAppDefinitionRepository;

        /// <summary>
        /// Gets an object of type <see cref="ICountryRepository"/>.
        /// </summary>
        protected readonly ICountryRepository CountryRepository;

        /// <summary>
        /// Names of lazy globals whose factory has actually run, as opposed to merely being
        /// defined; ExecuteDeferredCalls and ResetScriptState consult it, and DisposeObjects clears
        /// it.
        /// </summary>
        private readonly HashSet<string> _initializedLazyGlobalObjects = new HashSet<string>();
        private bool _disposed;
        /// <summary>
        /// Set only after Initialize returns, so if Initialize throws the flag stays false and the
        /// next evaluation retries the whole setup.
        /// </summary>
        private bool _initialized;

        protected abstract void InitializeGlobalObjectAlias();

        protected abstract Task WaitForScriptCompletionAsync();

        protected abstract TNativeScriptValue Evaluate(IScript script);

        protected abstract void ExecuteGlobalFunction(string objectName, string functionName, params object[] arguments);

        protected abstract IEnumerable<string> GetGlobalPropertyNames();

        protected abstract void RemoveGlobalProperty(string globalPropertyName);

        protected abstract bool HasGlobalProperty(string globalPropertyName);

        public abstract IScript ParseScript(string source);

        protected abstract object UnboxScriptValue(TNativeScriptValue scriptValue);

        /// <summary>
        /// The wrapped factories passed here call RegisterInitializedLazyGlobalObject themselves,
        /// so registration follows the engine's invocation of the factory, not this definition
        /// call.
        /// </summary>
        protected abstract void DefineLazyGlobalObject(string globalObjectName, Func<IScript> scriptFactory);

        protected abstract void DefineLazyGlobalObjects(string[] globalObjectNames, Func<IScript> scriptFactory);

        protected abstract void DefineLazyGlobalObject(
            string globalObjectName,
            Func<ScriptObjectBase> objectFactory);

        protected abstract void DefineGlobalObject(string globalObjectName, object globalObjectValue);

        protected abstract void UndefineGlobalObject(string globalObjectName);

        /// <summary>
        /// Used only when the evaluation lock cannot be taken within a minute; the returned context
        /// is disposed after that single evaluation.
        /// </summary>
        protected abstract ScriptContextBase<TNativeScriptValue> Clone();

        protected IScriptObjectInstanceCache ObjectInstanceCache { get; }

        public IScriptDataContext DataContext { get; }

        public string InAppId { get; }

        /// <summary>
        /// Replaced for the duration of one EvaluateAsync and restored to Default in its finally
        /// block; closures such as the translation in-app id read it at call time.
        /// </summary>
        public IScriptExecutionOptions Options { get; private set; } = ScriptExecutionOptions.Default;

        public ScriptOptionalFeatures OptionalFeatures { get; }

        protected ScriptContextBase(
            ISession session,
            ICorePermissionOwnerRepository corePermissionOwnerRepository,
            IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository,
            IScriptModuleRepository scriptModuleRepository,
            IInAppDefinitionRepository inAppDefinitionRepository,
            ICountryRepository countryRepository,
            string inAppId,
            IScriptDataContext dataContext,
            IScriptObjectInstanceCache scriptObjectInstanceCache, ScriptOptionalFeatures optionalFeatures)
        {
            Session = session;
            InAppDefinitionRepository = inAppDefinitionRepository;
            GlobalScriptLibraryRepository = globalScriptLibraryRepository;
            CorePermissionOwnerRepository = corePermissionOwnerRepository;
            ScriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            ScriptModuleRepository = scriptModuleRepository;
            CountryRepository = countryRepository;
            InAppId = inAppId;
            DataContext = dataContext;
            ObjectInstanceCache = scriptObjectInstanceCache;
            OptionalFeatures = optionalFeatures;

            // The events are only subscribed when the DataContext feature is set; DisposeObjects
            // unsubscribes under the same condition, keeping the pair balanced.
            if (optionalFeatures.HasFlag(ScriptOptionalFeatures.DataContext))
            {
                DataContext.Added += OnContextItemAdded;
                DataContext.Removed += OnContextItemRemoved;
            }
        }

        /// <summary>
        /// _initializeLock makes the one-time setup run once; _evaluateLock, with a count of one,
        /// lets only one evaluation use the engine at a time.
        /// </summary>
        private readonly object _initializeLock = new object();
        private readonly SemaphoreSlim _evaluateLock = new SemaphoreSlim(1);

        private void Initialize()
        {
            // Captured only while still null and before any injection, so it holds the engine's
            // own globals; DisposeObjects later removes every name not in this set.
            if (DefaultGlobalPropertyNames == null)
            {
                DefaultGlobalPropertyNames = new HashSet<string>(GetGlobalPropertyNames());
            }
            
            InitializeGlobalObjectAlias();
            
            InitializePolyfills();
            InitializeLibraries();

            InitializeUser();
            InitializeSession();
            InitializePermissions();
            InitializeDataContext();
        }

        private void CheckInitialize()
        {
            // The check and the flag update happen under the same lock, so two callers cannot both
            // run Initialize.
            lock (_initializeLock)
            {
                if (_initialized) return;
                Initialize();
                _initialized = true;
            }
        }

        private void InitializePolyfills()
        {
            try
            {
                // Symbol is only polyfilled when the engine has no global of that name.
                if (HasGlobalProperty("Symbol") == false)
                {
                    InjectLazyGlobalSource("Symbol", () => ParseScript(POLYFILL_NAMESPACE, "Symbol.js"));
                }

                // Registering "__Internal" on first use is what enables the executeDeferred and
                // reset calls after each evaluation.
                InjectLazyGlobalSource("__Internal", () => ParseScript(POLYFILL_NAMESPACE, "Internal.js"));
                InjectLazyGlobalSource("Promise", () => ParseScript(POLYFILL_NAMESPACE, "Promise.js"));
                InjectLazyGlobalSource("LocalizedError", () => ParseScript(POLYFILL_NAMESPACE, "LocalizedError.js"));
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to initialize polyfills", ex);
            }
        }

        private void InitializeLibraries()
        {
            // Base.js runs eagerly before any repository library; an exception here is not caught
            // and leaves the context uninitialized.
            Evaluate(ParseScript(LIBRARY_NAMESPACE, "Base.js"));

            // Case-insensitive, so a repository library named "Dates.JS" also counts as "dates.js"
            // and suppresses the built-in dates object below.
            var initializedLibraries = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var library in GlobalScriptLibraryRepository.Libraries)
            {
                // Libraries without a global object name are evaluated immediately in repository
                // order; named ones are only parsed when their global is first used.
                if (string.IsNullOrEmpty(library.GlobalObjectName))
                {
                    Evaluate(ParseScript(library.Source));
                }
                else
                {
                    InjectLazyGlobalLibrarySource(library);
                }
                
                initializedLibraries.Add(library.Name);
            }

            if (initializedLibraries.Contains("dates.js") == false)
            {
                // The single-argument overload takes the global name from the type's
                // GlobalScriptObjectAttribute and skips types without one.
                InjectLazyGlobalObject(() => new DatesScriptObject());
            }

            InjectLazyGlobalObject(() => new MonitoringScriptObject());

            // The in-app id is resolved when the translation object asks for it, so an
            // InAppIdOverride in the current options wins only during that evaluation.
            InjectLazyGlobalObject(() => new TranslationScriptObject(
                InAppDefinitionRepository,
                () => !string.IsNullOrEmpty(Options.InAppIdOverride) ? Options.InAppIdOverride : InAppId));

            if (OptionalFeatures.HasFlag(ScriptOptionalFeatures.ScriptedFields))
            {
                InjectLazyGlobalObject(() => new ScriptedFieldObject());
            }

            InjectLazyGlobalObject(() => new ModuleLoaderScriptObject(ScriptModuleRepository));
            // One factory defines both "_define" and "_require"; using either registers both
            // names.
            InjectLazyGlobalSource(new[] { "_define", "_require" }, () => ParseScript(MODULES_NAMESPACE, "Modules.js"));

            if (OptionalFeatures.HasFlag(ScriptOptionalFeatures.Validation))
            {
                InjectLazyGlobalObject(() => new ValidationScriptObject());
            }
        }

        private void InitializeUser()
        {
            // Built on first access from the session and repositories held by this context.
            InjectLazyGlobalObject(() => UserScriptObject.Create(Session, CorePermissionOwnerRepository, CountryRepository));
        }

        private void InitializeSession()
        {
            InjectLazyGlobalObject(() => new SessionScriptObject());
        }

        private void InitializePermissions()
        {
            InjectLazyGlobalObject(() => new GlobalScriptPermissionObject(
                new GlobalScriptPermissionOwnerObject(CorePermissionOwnerRepository, ScriptPermissionOwnerFactory)));
        }

        private void InitializeDataContext()
        {
            // Without the DataContext feature no "$" context items are defined, matching the
            // skipped event subscription in the constructor.
            if (OptionalFeatures.HasFlag(ScriptOptionalFeatures.DataContext) == false) return;
            
            foreach (var item in DataContext.ContextItems)
            {
                DefineContextItem(item);
            }
        }

        private void OnContextItemRemoved(object sender, IScriptDataContextItem contextItem)
        {
            // The name is kept but set to undefined rather than removed from the global scope.
            DefineGlobalObject("$" + contextItem.Name, ScriptValues.Undefined);
        }

        private void OnContextItemAdded(object sender, IScriptDataContextItem contextItem)
        {
            DefineContextItem(contextItem);
        }

        private void DefineContextItem(IScriptDataContextItem contextItem)
        {
            // An item named "order" becomes the global "$order": a lazy object when available,
            // otherwise undefined.
            if (contextItem.Available)
            {
                // The item builds its script object with this context, and only when the global is
                // first accessed.
                InjectLazyGlobalObject("$" + contextItem.Name, () => contextItem.CreateScriptObject(this));
            }
            else
            {
                DefineGlobalObject("$" + contextItem.Name, ScriptValues.Undefined);
            }
        }

        public IScriptInstance CreateScriptInstance(string source)
        {
            return new ScriptInstance(source, this);
        }

        /// <summary>
        /// A null property yields the shared null listener instead of null.
        /// </summary>
        public IScriptChangeListener CreateScriptChangeListener(IScriptProperty scriptProperty)
        {
            if (scriptProperty == null)
                return NullScriptChangeListener.Instance;

            // When Combine yields null, the null-object listener is returned, so callers always
            // get a listener.
            return CollectScriptChangeListeners(scriptProperty)
                       .Combine(listeners => new CombiningScriptChangeListener(listeners)) ??
                   NullScriptChangeListener.Instance;
        }

        /// <summary>
        /// Lazy iterator: an inputs listener only when inputs exist and the DataContext feature is
        /// on, plus one listener per import for which the module repository can create one.
        /// </summary>
        private IEnumerable<IScriptChangeListener> CollectScriptChangeListeners(IScriptProperty scriptProperty)
        {
            if (scriptProperty.Inputs != null && OptionalFeatures.HasFlag(ScriptOptionalFeatures.DataContext))
            {
                yield return new ScriptInputsChangeListener(this, scriptProperty.Inputs);
            }

            if (scriptProperty.Imports != null)
            {
                foreach (var import in scriptProperty.Imports)
                {
                    if (ScriptModuleRepository.TryCreateModuleChangeListener(import, out var changeListener))
                    {
                        yield return changeListener;
                    }
                }
            }
        }

        /// <summary>
        /// EvaluateAsync runs synchronously until its first incomplete await, and exceptions thrown
        /// inside it are stored in the returned task rather than thrown here.
        /// </summary>
        public ScriptResult<TResultValue> Evaluate<TResultValue>(
            IScript script, ScriptExecutionOptions options = null)
        {
            try
            {
                return new ScriptResult<TResultValue>(EvaluateAsync<TResultValue>(script, options));
            }
            catch (Exception ex)
            {
                return new ScriptResult<TResultValue>(ex);
            }
        }

        private async Task<T> EvaluateAsync<T>(IScript script, ScriptExecutionOptions options)
        {
            // A disposed context does not evaluate and returns default(T), for example null for
            // reference types.
            if (_disposed)
                return default;

            // A non-blocking attempt first; if another evaluation holds the lock, wait up to one
            // minute and then run on a clone instead of the busy context.
            if (_evaluateLock.Wait(TimeSpan.Zero) == false)
            {
                if (await _evaluateLock.WaitAsync(TimeSpan.FromMinutes(1)).ConfigureAwait(false) == false)
                {
                    Logger.Warn("Timed out waiting for previous evaluation, executing on cloned context.");
                    // This path returns before the try, so it neither releases a lock it never
                    // took nor touches Options.
                    return await EvaluateOnClonedContextAsync<T>(script, options).ConfigureAwait(false);
                }
            }

            // Assigned only after the lock is held, so concurrent callers cannot overwrite each
            // other's options.
            Options = options ?? ScriptExecutionOptions.Default;
            try
            {
                CheckInitialize();

                // The snapshot precedes the temporary variables, so those "$" globals are removed
                // in the finally along with any globals the script creates.
                var previousGlobalPropertyNames = new HashSet<string>(GetGlobalPropertyNames());
                DefineTemporaryGlobalVariables(Options.TemporaryGlobalVariables);

                // The cache session is left in the finally, even when evaluation throws.
                ObjectInstanceCache.EnterSession();
                try
                {
                    var result = Evaluate(script);
                    // Deferred calls run after the main script but before the result is converted.
                    ExecuteDeferredCalls();

                    var convertResult = ConvertResult<T>(UnboxScriptValue(result));
                    // When the converted value is not available synchronously, it is awaited.
                    if (convertResult.TryGet(out var resultValue) == false)
                    {
                        resultValue = await convertResult.GetAsync().ConfigureAwait(false);
                    }

                    // The value is returned only after the engine reports that script work has
                    // completed.
                    await WaitForScriptCompletionAsync().ConfigureAwait(false);
                    return resultValue;
                }
                finally
                {
                    // Cleanup order: reset internal script state, drop globals added during this
                    // run, then leave the cache session.
                    ResetScriptState();
                    RemoveNewGlobalProperties(previousGlobalPropertyNames);
                    ObjectInstanceCache.LeaveSession();
                }
            }
            finally
            {
                // Runs on every path after the lock was taken, so a failed evaluation still
                // restores default options and frees the next caller.
                Options = ScriptExecutionOptions.Default;
                _evaluateLock.Release();
            }
        }

        private async Task<T> EvaluateOnClonedContextAsync<T>(IScript script, ScriptExecutionOptions options)
        {
            // The clone is disposed when this method returns.
            using var clonedContext = Clone();
            return await clonedContext.EvaluateAsync<T>(script, options).ConfigureAwait(false);
        }

        private void DefineTemporaryGlobalVariables(
            IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Each key gets a "$" prefix: the key "amount" becomes the global "$amount".
            foreach (var parameter in parameters)
            {
                DefineGlobalObject("$" + parameter.Key, parameter.Value);
            }
        }

        private void ExecuteDeferredCalls()
        {
            // Skipped when the __Internal polyfill was never materialized, since there is nothing
            // to call.
            if (IsLazyGlobalObjectInitialized("__Internal") == false) return;
            
            ExecuteGlobalFunction("__Internal", "executeDeferred");
        }

        private void ResetScriptState()
        {
            if (IsLazyGlobalObjectInitialized("__Internal") == false) return;

            ExecuteGlobalFunction("__Internal", "reset");
        }

        private void RemoveNewGlobalProperties(HashSet<string> previousGlobalPropertyNames)
        {
            var currentGlobalPropertyNames = new HashSet<string>(GetGlobalPropertyNames());

            // Equal counts are treated as no change, which skips the scan.
            if (currentGlobalPropertyNames.Count == previousGlobalPropertyNames.Count) return;

            foreach (var propertyName in currentGlobalPropertyNames.Where(
                propertyName => previousGlobalPropertyNames.Contains(propertyName) == false))
            {
                // A failed removal is swallowed so the remaining new properties are still removed.
                try
                {
                    RemoveGlobalProperty(propertyName);
                }
                catch
                {
                    // ignored
                }
            }
        }

        private IScript ParseScript(string relativeNamespace, string fileName)
        {
            // The resource is read from the assembly that declares IScriptContext, under the given
            // relative namespace.
            var stream = typeof(IScriptContext).GetTypeInfo().Assembly.ReadResourceStream(relativeNamespace, fileName);
            var source = stream?.AsString();
            return ParseScript(source);
        }

        private ScriptResult<TValueType> ConvertResult<TValueType>(object objectValue)
        {
            return ScriptValueConverter.ConvertResult<TValueType>(objectValue);
        }

        internal void InjectLazyGlobalLibrarySource(GlobalScriptLibrary library)
        {
            // The library source is parsed only when the engine first needs the global, and the
            // name is registered at that moment.
            DefineLazyGlobalObject(library.GlobalObjectName,
                () =>
                {
                    var script = ParseScript(library.Source);
                    RegisterInitializedLazyGlobalObject(library.GlobalObjectName);
                    return script;
                });
        }

        internal void InjectLazyGlobalSource(
            string globalObjectName,
            Func<IScript> scriptFactory)
        {
            DefineLazyGlobalObject(globalObjectName,
                () =>
                {
                    var script = scriptFactory();
                    RegisterInitializedLazyGlobalObject(globalObjectName);
                    return script;
                });
        }

        internal void InjectLazyGlobalSource(
            string[] globalObjectNames,
            Func<IScript> scriptFactory)
        {
            DefineLazyGlobalObjects(globalObjectNames,
                () =>
                {
                    var script = scriptFactory();
                    RegisterInitializedLazyGlobalObjects(globalObjectNames);
                    return script;
                });
        }

        internal void InjectLazyGlobalObject<TScriptObjectType>(
            Func<TScriptObjectType> factoryMethod)
            where TScriptObjectType : ScriptObjectBase
        {
            // The global name comes from the type's GlobalScriptObjectAttribute; without the
            // attribute nothing is defined.
            var globalObjectName = typeof(TScriptObjectType).GetTypeInfo()
                .GetCustomAttribute<GlobalScriptObjectAttribute>()
                ?.GlobalObjectName;

            if (string.IsNullOrEmpty(globalObjectName)) return;

            InjectLazyGlobalObject(globalObjectName, factoryMethod);
        }

        internal void InjectLazyGlobalObject<TScriptObjectType>(
            string globalObjectName,
            Func<TScriptObjectType> factoryMethod)
            where TScriptObjectType : ScriptObjectBase
        {
            DefineLazyGlobalObject(globalObjectName,
                () =>
                {
                    var scriptObject = factoryMethod();
                    RegisterInitializedLazyGlobalObject(globalObjectName);
                    // The cast makes the lambda match the Func<ScriptObjectBase> overload of
                    // DefineLazyGlobalObject rather than the script-factory one.
                    return (ScriptObjectBase)scriptObject;
                });
        }

        private void RegisterInitializedLazyGlobalObjects(string[] globalObjectNames)
        {
            foreach (var globalObjectName in globalObjectNames)
            {
                RegisterInitializedLazyGlobalObject(globalObjectName);
            }
        }

        private void RegisterInitializedLazyGlobalObject(string globalObjectName)
        {
            // Empty or null names are never recorded.
            if (string.IsNullOrEmpty(globalObjectName)) return;

            _initializedLazyGlobalObjects.Add(globalObjectName);
        }

        private bool IsLazyGlobalObjectInitialized(string globalObjectName)
        {
            return _initializedLazyGlobalObjects.Contains(globalObjectName);
        }

        public void Dispose()
        {
            // Repeated calls do nothing; _disposed is set in the finally even when disposal
            // throws, so a failed disposal is not retried.
            if (_disposed) return;

            try
            {
                // Objects go first because removing globals in DisposeObjects still needs the
                // engine that DisposeEngine tears down.
                DisposeObjects();
                DisposeEngine();
            }
            catch
            {
                // ignored
            }
            finally
            {
                _disposed = true;
            }
        }

        private void DisposeObjects()
        {
            // With the DataContext feature set, this context disposes the data context it was
            // given.
            if (OptionalFeatures.HasFlag(ScriptOptionalFeatures.DataContext) && DataContext != null)
            {
                DataContext.Added -= OnContextItemAdded;
                DataContext.Removed -= OnContextItemRemoved;

                DataContext.Dispose();
            }

            _initializedLazyGlobalObjects.Clear();
            ObjectInstanceCache.Dispose();

            // Removes every global added since initialization, using the default names captured
            // before the first injection.
            if (DefaultGlobalPropertyNames != null)
            {
                RemoveNewGlobalProperties(DefaultGlobalPropertyNames);
            }
        }

        /// <summary>
        /// Subclasses override this to release their engine; the base does nothing.
        /// </summary>
        protected virtual void DisposeEngine()
        {
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity.Crafty.Scripting;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Settings;
using DorvaLin.Core.Framework.Scripting.Translation;
using DorvaLin.Core.Storage;

namespace DorvaLin.Core.Framework.Scripting.Modules
{
    /// <summary>
    /// Keeps script modules and their change-listener factories in session-aware caches. Downloaded
    /// libraries are registered at initialization, while translation, setting and property modules
    /// are registered lazily on first lookup.
    /// </summary>
    internal class ScriptModuleRepository : IScriptModuleRepository
    {
        private static readonly ILogger Logger = LogManager.Get<ScriptModuleRepository>();

        private readonly IBackend _backend;
        private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IInAppSettingsRepository _inAppSettingsRepository;
        private readonly ISession _session;

        private bool _implicitModulesRegistered;
        private readonly SessionAwareKeyValueCache<string, IScriptModule> _modules;
        private readonly SessionAwareKeyValueCache<string, Func<IScriptChangeListener>> _moduleChangeListenerFactories;

        public ScriptModuleRepository(
            IBackend backend, 
            IScriptingDefinitionRepository scriptingDefinitionRepository, 
            ISessionAwareCacheManager sessionAwareCacheManager, 
            IInAppDefinitionRepository inAppDefinitionRepository,
            IInAppSettingsRepository inAppSettingsRepository,
            ISession session
            )
        {
            _backend = backend;
            _scriptingDefinitionRepository = scriptingDefinitionRepository;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _inAppSettingsRepository = inAppSettingsRepository;
            _session = session;
            _modules = new SessionAwareKeyValueCache<string, IScriptModule>(sessionAwareCacheManager);
            _moduleChangeListenerFactories = 
                new SessionAwareKeyValueCache<string, Func<IScriptChangeListener>>(sessionAwareCacheManager);
        }

        /// <summary>
        /// Clearing both caches and the flag lets a second call rebuild every module from scratch,
        /// implicit ones included.
        /// </summary>
        public async Task InitializeAsync()
        {
            _modules.Clear();
            _moduleChangeListenerFactories.Clear();
            _implicitModulesRegistered = false;

            await RegisterInAppModulesAsync();
        }

        private async Task RegisterInAppModulesAsync()
        {
            // All bundles download in parallel; a failed or unreferenced bundle comes back as null
            // and is skipped below.
            var bundles = await Task.WhenAll(_scriptingDefinitionRepository.ModuleDefinitions
                .Select(LoadInAppModuleBundleAsync));
            foreach (var scriptingBundle in bundles.Where(bundle => bundle != null))
            {
                foreach (var scriptModule in scriptingBundle)
                {
                    // Later bundles overwrite earlier ones with the same module name, because
                    // registration assigns by key.
                    RegisterModule(scriptModule.Name, new SourceScriptModule(scriptModule.Content));
                }
            }
        }

        /// <summary>
        /// Returns null when the definition has no reference or the download fails. Lost
        /// connectivity is swallowed silently, while other backend errors are logged.
        /// </summary>
        private async Task<CraftyScriptBundle> LoadInAppModuleBundleAsync(ScriptingBundleDefinition bundleDefinition)
        {
            if (string.IsNullOrEmpty(bundleDefinition.Ref))
                return null;

            try
            {
                return await _backend.GetCraftyScriptBundle(bundleDefinition.Ref, bundleDefinition.Hash);
            }
            catch (NoConnectionException)
            {
            }
            catch (BackendException e)
            {
                Logger.Error("Failed downloading scripting libraries.", e);
            }

            return null;
        }

        /// <summary>
        /// Runs the implicit registration at most once between initializations.
        /// </summary>
        private void RegisterImplicitModulesIfRequired()
        {
            if (_implicitModulesRegistered)
                return;
            RegisterImplicitModules();
            _implicitModulesRegistered = true;
        }

        private void RegisterImplicitModules()
        {
            RegisterTranslationModules();
            RegisterSettingModules();
            RegisterPropertiesModule();
        }

        private void RegisterTranslationModules()
        {
            foreach (var inAppDefinition in _inAppDefinitionRepository.InAppDefinitions
                .Where(app => app.Translations != null))
            {
                RegisterModule(
                    ScriptGlobals.TranslationModuleId(inAppDefinition.Id),
                    new ObjectFactoryScriptModule(() => new ScriptInAppTranslationsModuleObject(inAppDefinition)));
            }
        }

        private void RegisterSettingModules()
        {
            foreach (var inAppDefinition in _inAppDefinitionRepository.InAppDefinitions)
            {
                var inAppId = inAppDefinition.Id;
                // In-apps without settings contribute no setting modules and no listeners.
                if (_inAppSettingsRepository.TryGetSettings(inAppId, out var inAppSettings))
                {
                    foreach (var settingName in inAppSettings.SettingNames)
                    {
                        // Module ids take the form "<inAppId>/settings/<settingName>", e.g.
                        // "app1/settings/theme".
                        var moduleId = inAppId + "/settings/" + settingName;
                        RegisterModule(
                            moduleId,
                            new AsyncObjectFactoryScriptModule(async () => await ScriptInAppSettingModuleObject.CreateAsync(inAppSettings, settingName)),
                            () => new ScriptInAppSettingChangeListener(inAppSettings, settingName));
                    }
                }

            }
        }

        private void RegisterPropertiesModule()
        {
            RegisterModule(
                "smartdesign.base/property-access",
                new ObjectFactoryScriptModule(() => new ServerProperties.ScriptServerPropertiesModuleObject(_session)));
        }

        /// <summary>
        /// Unknown ids yield the shared undefined module rather than null.
        /// </summary>
        [CanBeNull]
        public IScriptModule GetModule(string moduleId)
        {
            RegisterImplicitModulesIfRequired();
            return _modules.TryGetValue(moduleId, out var module) ? module : UndefinedScriptModule.Instance;
        }

        private void RegisterModule(string moduleId, IScriptModule module, [CanBeNull] Func<IScriptChangeListener> moduleChangeListenerFactory = null)
        {
            _modules[moduleId] = module;
            if (moduleChangeListenerFactory != null)
                _moduleChangeListenerFactories[moduleId] = moduleChangeListenerFactory;
        }

        /// <summary>
        /// Returns false both when no factory is registered for the id and when the factory
        /// produces null.
        /// </summary>
        public bool TryCreateModuleChangeListener(string moduleId, out IScriptChangeListener moduleChangeListener)
        {
            RegisterImplicitModulesIfRequired();
            if (!_moduleChangeListenerFactories.TryGetValue(moduleId, out var changeListenerFactory))
            {
                moduleChangeListener = null;
                return false;
            }
            moduleChangeListener = changeListenerFactory();
            return moduleChangeListener != null;
        }

        /// <summary>
        /// Stands in for unknown module ids so that callers always receive a module.
        /// </summary>
        private class UndefinedScriptModule : IScriptModule
        {
            public static UndefinedScriptModule Instance { get; } = new UndefinedScriptModule();

            public object GetScriptValue()
            {
                return ScriptValues.Undefined;
            }
        }

        /// <summary>
        /// Hands the raw script source to the engine, which evaluates it as a module.
        /// </summary>
        private class SourceScriptModule : IScriptModule
        {
            private readonly string _source;

            public SourceScriptModule(string source)
            {
                _source = source;
            }

            public object GetScriptValue()
            {
                return _source;
            }
        }

        private class ObjectFactoryScriptModule : IScriptModule
        {
            private readonly Func<ScriptModuleObjectBase> _factory;

            private ScriptModuleObjectBase _moduleObject;

            public ObjectFactoryScriptModule(Func<ScriptModuleObjectBase> factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// Only objects whose strategy is ReusedOnAllContexts are cached; any other object is
            /// rebuilt on every call.
            /// </summary>
            public object GetScriptValue()
            {
                if (_moduleObject != null)
                    return _moduleObject;

                var module = _factory();
                if (module != null && module.ReusingStrategy == ScriptModuleObjectReusingStrategy.ReusedOnAllContexts)
                {
                    _moduleObject = module;
                }

                return module;
            }
        }

        private class AsyncObjectFactoryScriptModule : IScriptModule
        {
            private readonly Func<Task<ScriptModuleObjectBase>> _factory;

            private ScriptModuleObjectBase _moduleObject;

            public AsyncObjectFactoryScriptModule(Func<Task<ScriptModuleObjectBase>> factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// Returns the pending task itself, so callers must await it. The reusable result is
            /// cached only after the task completes, so calls made meanwhile start new factory
            /// runs.
            /// </summary>
            public object GetScriptValue()
            {
                if (_moduleObject != null)
                    return _moduleObject;

                var task = _factory();
                // A faulted task is logged here, but its exception still reaches whoever awaits
                // the returned task.
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Logger.Error("Failed creating script module.", t.Exception);
                    }

                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        var module = t.Result;
                        if (module != null && module.ReusingStrategy == ScriptModuleObjectReusingStrategy.ReusedOnAllContexts)
                        {
                            _moduleObject = module;
                        }
                    }
                });

                return task;
            }
        }
    }
}

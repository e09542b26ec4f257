/*
 * Hands out script contexts for apps, forms and data objects. Contexts with no data context are
 * created on demand through the script factory, one per combination of optional feature flags.
 * They are kept in a private cache registered with the session-aware cache manager, whose Clear
 * disposes them. Form contexts are built fresh on every call. Data-object contexts wrap one of the
 * cached contexts in a new per-object wrapper that shows the object to scripts under a variable
 * name.
 */
using VelreRa.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting
{
    internal class ScriptContextRepository : IScriptContextRepository
    {
        private readonly IScriptFactory _scriptFactory;
        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;

        private readonly ScriptContextCache _globalScriptContexts;

        public ScriptContextRepository(IScriptFactory scriptFactory, IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _scriptFactory = scriptFactory;
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;

            _globalScriptContexts = new ScriptContextCache();
            // Registration lets the session-aware manager reach the cache, so it can clear it and
            // dispose the cached contexts.
            sessionAwareCacheManager.Register(_globalScriptContexts);
        }

        /// <summary>
        /// The inAppId argument is not used: every app gets the same shared context with no
        /// optional features.
        /// </summary>
        public IScriptContext GetContext(string inAppId)
        {
            return GetGlobalContext(ScriptOptionalFeatures.None);
        }

        /// <summary>
        /// Not cached: each call builds a new context over the form's own context, with the
        /// data-context and scripted-field features turned on.
        /// </summary>
        public IScriptContext GetContext(IFormViewModel formViewModel)
        {
            return _scriptFactory.CreateScriptContext(formViewModel.Context, formViewModel.InAppId,
                ScriptOptionalFeatures.DataContext | ScriptOptionalFeatures.ScriptedFields);
        }

        public IScriptContext GetContext(ICoreDataObject coreDataObject)
        {
            return GetContext(coreDataObject, ScriptCoreDataObjectUsage.Standalone, ScriptOptionalFeatures.None);
        }

        public IScriptContext GetContext(ICoreDataObject coreDataObject, ScriptCoreDataObjectUsage usage)
        {
            // Only Validation usage adds a feature. Standalone and Summary both map to None, so
            // they share one cached context.
            var optionalFeatures = (usage == ScriptCoreDataObjectUsage.Validation)
                ? ScriptOptionalFeatures.Validation
                : ScriptOptionalFeatures.None;

            return GetContext(coreDataObject, usage, optionalFeatures);
        }

        private IScriptContext GetContext(ICoreDataObject coreDataObject, ScriptCoreDataObjectUsage usage,
            ScriptOptionalFeatures optionalFeatures)
        {
            // Summary usage shows the object to scripts as "current"; every other usage shows it
            // as "do".
            var coreDataObjectVariableName = (usage == ScriptCoreDataObjectUsage.Summary) ? "current" : "do";
            // The wrapper is new on each call, but the inner context comes from the shared cache.
            return new ScriptCoreDataObjectWrapperContext(_scriptPermissionOwnerFactory, GetGlobalContext(optionalFeatures), coreDataObject, coreDataObjectVariableName);
        }

        private IScriptContext GetGlobalContext(ScriptOptionalFeatures features)
        {
            // Every cached context is created with the same fixed app id; only the feature flags
            // differ between cache entries.
            return _globalScriptContexts.GetOrCreate(features,
                () => _scriptFactory.CreateScriptContext("dorvalin.internal", features));
        }

        /// <summary>
        /// Maps each feature-flag combination to the one context created for it and implements
        /// ICache, so the cache manager can empty it.
        /// </summary>
        private class ScriptContextCache : ICache
        {
            private readonly Dictionary<ScriptOptionalFeatures, IScriptContext> _scriptContexts =
                new Dictionary<ScriptOptionalFeatures, IScriptContext>();

            public IScriptContext GetOrCreate(ScriptOptionalFeatures features, Func<IScriptContext> createFunc)
            {
                IScriptContext scriptContext;
                if (!_scriptContexts.TryGetValue(features, out scriptContext))
                {
                    scriptContext = createFunc();
                    _scriptContexts[features] = scriptContext;
                }

                return scriptContext;
            }

            public void Clear()
            {
                // The values are copied out before the dictionary is emptied, so every context's
                // Dispose runs after the cache is already empty and not while its collection is
                // being enumerated.
                var scriptContexts = _scriptContexts.Values.ToArray();
                _scriptContexts.Clear();

                foreach (var scriptContext in scriptContexts)
                {
                    scriptContext.Dispose();
                }
            }
        }
    }
}

/*
 * Keeps the global scripting definition, which is null until SetGlobalDefinition is called, and
 * derives the app module bundles from the in-app definition repository on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.Scripting
{
    /// <summary>
    /// The global script libraries, and the script module bundles of the loaded apps.
    /// </summary>
    public class ScriptingDefinitionRepository : IScriptingDefinitionRepository
    {
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        public ScriptingDefinitionRepository(IInAppDefinitionRepository inAppDefinitionRepository)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
        }

        public GlobalScriptingDefinition GlobalDefinition { get; private set; }

        /// <summary>
        /// If the app list is null the result is empty. Apps whose ScriptModules is null are
        /// skipped, so three apps of which one has no bundle give two bundles.
        /// </summary>
        public IReadOnlyCollection<ScriptingModuleBundleDefinition> ModuleDefinitions =>
            _inAppDefinitionRepository.InAppDefinitions?
                .Select(inApp => inApp.ScriptModules)
                .Where(bundle => bundle != null)
                .ToArray() ?? Array.Empty<ScriptingModuleBundleDefinition>();

        public void SetGlobalDefinition(GlobalScriptingDefinition definition)
        {
            GlobalDefinition = definition;
        }
    }
}

/*
 * Holds the global scripting definition, which SetGlobalDefinition replaces, and a read-only
 * collection of module bundle definitions.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Scripting
{
    public interface IScriptingDefinitionRepository
    {
        GlobalScriptingDefinition GlobalDefinition { get; }

        IReadOnlyCollection<ScriptingModuleBundleDefinition> ModuleDefinitions { get; }

        void SetGlobalDefinition(GlobalScriptingDefinition definition);
    }
}

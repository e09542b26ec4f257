using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Scripting
{
    /// <summary>
    /// The global script libraries and the property groups the scripts read.
    /// </summary>
    public class GlobalScriptingDefinition
    {
        public ScriptingBundleDefinition GlobalLibraries { get; }

        public IReadOnlyCollection<string> AccessedPropertyGroups { get; }

        public GlobalScriptingDefinition(ScriptingBundleDefinition globalLibraries, IReadOnlyCollection<string> accessedPropertyGroups)
        {
            GlobalLibraries = globalLibraries;
            AccessedPropertyGroups = accessedPropertyGroups;
        }
    }
}

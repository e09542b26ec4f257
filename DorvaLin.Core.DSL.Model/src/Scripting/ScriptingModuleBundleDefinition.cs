using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Scripting
{
    /// <summary>
    /// An app's bundle of script modules with the names of the modules it holds.
    /// </summary>
    public class ScriptingModuleBundleDefinition : ScriptingBundleDefinition
    {
        public IReadOnlyList<string> Names { get; }

        public ScriptingModuleBundleDefinition(string scriptRef, string hash, IReadOnlyList<string> names) : base(scriptRef, hash)
        {
            Names = names;
        }
    }
}

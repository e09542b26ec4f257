/*
 * Holds the global scripting library bundle as a reference string and a hash; all values are set
 * only through the constructors and exposed read-only.
 */
namespace DorvaLin.Core.DSL.Model.Scripting
{
    public class ScriptingDefinition
    {
        public ScriptingLibraryBundleDefinition GlobalLibraries { get; }

        public ScriptingDefinition(ScriptingLibraryBundleDefinition globalLibraries)
        {
            GlobalLibraries = globalLibraries;
        }
    }

    public class ScriptingLibraryBundleDefinition
    {
        public string Ref { get; }
        public string Hash { get; }

        public ScriptingLibraryBundleDefinition(string scriptRef, string hash)
        {
            Ref = scriptRef;
            Hash = hash;
        }
    }
}

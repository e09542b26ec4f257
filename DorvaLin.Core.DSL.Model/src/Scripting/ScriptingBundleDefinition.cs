namespace DorvaLin.Core.DSL.Model.Scripting
{
    /// <summary>
    /// A script bundle the server delivers: its reference and content hash.
    /// </summary>
    public class ScriptingBundleDefinition
    {
        public string Ref { get; }

        public string Hash { get; }

        public ScriptingBundleDefinition(string scriptRef, string hash)
        {
            Ref = scriptRef;
            Hash = hash;
        }
    }
}

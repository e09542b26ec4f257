namespace DorvaLin.Core.Framework.Scripting.Library
{
    /// <summary>
    /// A script library's name, code and the global object it defines, if any.
    /// </summary>
    public class ScriptLibrarySource
    {
        public string Name { get; }
        public string Source { get; }
        public string GlobalObjectName { get; }

        /// <summary>
        /// The repository always passes a non-null global object name; direct callers may leave it
        /// null.
        /// </summary>
        public ScriptLibrarySource(string name, string source, string globalObjectName = null)
        {
            Name = name;
            Source = source;
            GlobalObjectName = globalObjectName;
        }
    }
}

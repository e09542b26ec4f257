namespace DorvaLin.Core.Framework.Scripting.Library
{
    /// <summary>
    /// Describes a script library by its name and source, optionally bound to a global object name.
    /// </summary>
    public class GlobalScriptLibrary
    {
        public string Name { get; }
        public string Source { get; }
        public string GlobalObjectName { get; }

        public GlobalScriptLibrary(string name, string source, string globalObjectName = null)
        {
            Name = name;
            Source = source;
            GlobalObjectName = globalObjectName;
        }
    }
}

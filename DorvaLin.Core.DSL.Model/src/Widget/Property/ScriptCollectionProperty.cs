namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Defines a collection of scripts using the new inputs syntax.
    /// </summary> 
    public class ScriptCollectionProperty
    {
        public ScriptProperty[] Scripts { get; }

        /// <summary>
        /// Keeps the array as given, without copying; null stays null.
        /// </summary>
        public ScriptCollectionProperty(ScriptProperty[] scripts)
        {
            Scripts = scripts;
        }
    }
}

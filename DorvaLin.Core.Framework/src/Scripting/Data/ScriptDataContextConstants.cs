namespace DorvaLin.Core.Framework.Scripting.Data
{
    /// <summary>
    /// Both ids name the current data object: "do" the complete one and "current" the partial one.
    /// </summary>
    public static class ScriptDataContextConstants
    {

        /// <summary>
        /// Name by which the current data object is provided to the script data context
        /// </summary>
        public const string ContextIdCurrentCompleteDataObject = "do";


        /// <summary>
        /// Name by which the current data object is provided to the script data context
        /// </summary>
        public const string ContextIdCurrentPartialDataObject = "current";

    }
}

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A header that shows objects that can be used for manual synchronization.
    /// </summary>
    public class SuggestedRecordsMassDataContextItemDefinition : MassDataContextItemDefinition
    {
        /// <summary>
        /// Optional. A comma separated list of modules to search. Only applicable to XRM-modules.
        /// </summary>
        public string Module { get; set; }
    }
}

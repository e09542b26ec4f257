using System.Linq;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// Base class for a mass-data header context item.
    /// </summary>
    public class MassDataContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// Optional. A summary, which is a standardized way to show entries from a heterogenous mass data.
        /// </summary>
        public DorvaLin.Core.DSL.Model.Data.SummaryDefinition Summary { get; set; }
        /// <summary>
        /// Optional. The query for this mass data.
        /// </summary>
        public ContextItemQueryDefinition Query { get; set; }
        /// <summary>
        /// Optional. A tabular view of the mass data.
        /// </summary>
        public ContextItemTableDefinition Table { get; set; }
    }
}

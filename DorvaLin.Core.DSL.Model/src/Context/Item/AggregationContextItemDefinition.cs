using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A context item that hosts aggregated data, such as queried by aggregations.
    /// </summary>
    public class AggregationContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// The name of the context item this item gets its data from.
        /// </summary>
        public string SourceContextItemName { get; internal set; }

        /// <summary>
        /// The aggregation function.
        /// </summary>
        public AggregationFunction Function { get; internal set; }

        /// <summary>
        /// The field name of the aggregation function.
        /// </summary>
        public FieldName FieldName { get; internal set; }

        /// <summary>
        /// Optional. Group by this field; only used for Sum and Count functions.
        /// </summary>
        public FieldName GroupByFieldName { get; internal set; }

        /// <summary>
        /// Optional. Date grouping granularity, needs GroupByFieldName to be specified.
        /// </summary>
        public AggregationDateGroupingGranularity? Granularity { get; internal set; }

        /// <summary>
        /// If this aggregation has any number-range conditional groups, i.e. in the case of histograms, this contains the
        /// group definitions
        /// </summary>
        public IReadOnlyList<AggregationGroupDefinition> Groups { get; internal set; }
    }
}

/*
 * Holds the settings that the options factory builds for each aggregation function, which steer
 * how the base evaluator lists, names and colours the groups.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedContextItemWidgetValueEvaluatorOptions
    {
        public bool IncludeAllGroup { get; set; }
        public string AllGroupName { get; set; }
        /// <summary>
        /// When the grouped listing comes back empty, either ignore flag also suppresses the
        /// combined group.
        /// </summary>
        public bool IgnoreGroupsWithMissingValues { get; set; }
        public bool IgnoreGroupsWithZeroValues { get; set; }
        public bool ConsiderMultiselect { get; set; }
        public string EmptyGroupNamePlaceholder { get; set; }
        public IReadOnlyList<Color> GroupColors { get; set; }
        public bool InterpolateGroupColors { get; set; }
        public CoreAggregatedValueFormatOptions ValueFormatOptions { get; set; }
    }
}

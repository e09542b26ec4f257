/*
 * Settings for the script-based grouped evaluator: group palette and interpolation, placeholder
 * for empty group names, default decimal places and base value formatting.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedScriptWidgetValueEvaluatorOptions
    {
        public IReadOnlyList<Color> GroupColors { get; set; }
        public bool InterpolateGroupColors { get; set; }
        public string EmptyGroupNamePlaceholder { get; set; }
        public int? DefaultDecimalPlaces { get; set; }
        /// <summary>
        /// Also supplies the missing-value placeholder; when null, that placeholder and the
        /// date-only default are both skipped.
        /// </summary>
        public CoreAggregatedValueFormatOptions ValueFormatOptions { get; set; }
    }
}

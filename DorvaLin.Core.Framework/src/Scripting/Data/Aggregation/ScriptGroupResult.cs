/*
 * Exposes one group of a grouped aggregation to scripts through the properties groupValue and
 * aggregatedValue, plus _metadata, which returns the object itself. Both values are read through
 * getter objects built once in the constructor from the same grouped value. Each property read
 * calls its getter again instead of storing a result.
 */
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Data.Values;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Aggregation
{
    public class ScriptGroupResult : ScriptObjectBase
    {
        [ScriptObjectProperty("_metadata")]
        public object Metadata => this;

        /// <summary>
        /// Recomputed on each script read through the group getter; nothing is stored.
        /// </summary>
        [ScriptObjectProperty("groupValue")]
        public object GroupValue => GetGroupValue();

        [ScriptObjectProperty("aggregatedValue")]
        public object AggregatedValue => GetValue();

        public IContextItemWithAggregation ContextItem { get; }

        public ICoreGroupedAggregatedValue AggregatedGroupValue { get; }

        /// <summary>
        /// Both getters wrap the same grouped value: one feeds AggregatedValue and the other
        /// GroupValue.
        /// </summary>
        private readonly ScriptCoreAggregatedValueGetter _aggregatedValueGetter;
        private readonly ScriptCoreAggregatedGroupGetter _aggregatedGroupGetter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGroupResult" /> class.
        /// </summary>
        /// <param name="contextItem">The aggregation context item.</param>
        /// <param name="coreGroupedAggregatedValue">The grouped aggregated value.</param>
        /// <remarks />
        public ScriptGroupResult(IContextItemWithAggregation contextItem,
            ICoreGroupedAggregatedValue coreGroupedAggregatedValue)
        {
            ContextItem = contextItem;
            _aggregatedValueGetter = new ScriptCoreAggregatedValueGetter(coreGroupedAggregatedValue);
            _aggregatedGroupGetter = new ScriptCoreAggregatedGroupGetter(coreGroupedAggregatedValue);
            AggregatedGroupValue = coreGroupedAggregatedValue;
        }

        private object GetGroupValue()
        {
            return _aggregatedGroupGetter.GetObjectValue();
        }

        private object GetValue()
        {
            return _aggregatedValueGetter.GetObjectValue();
        }
    }
}

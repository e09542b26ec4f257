/*
 * Reads the group value of a grouped aggregate for scripts: the definition is the aggregate's
 * group field and typed reads go to GetGroupValue, so the base class converts the group key, not
 * the aggregated value.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public class ScriptCoreAggregatedGroupGetter : ScriptCoreValueGetter
    {
        private readonly ICoreGroupedAggregatedValue _aggregatedValue;

        protected override IFieldDefinition FieldDefinition => _aggregatedValue.GroupFieldDefinition;

        public ScriptCoreAggregatedGroupGetter(ICoreGroupedAggregatedValue aggregatedValue)
        {
            _aggregatedValue = aggregatedValue;
        }

        protected override T GetValue<T>() => _aggregatedValue.GetGroupValue<T>();
    }
}

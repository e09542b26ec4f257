/*
 * Reads an aggregated value for scripts: the aggregate's field definition picks the conversion in
 * the base class, and each typed read goes straight to the aggregate's GetValue.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Aggregation;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public class ScriptCoreAggregatedValueGetter : ScriptCoreValueGetter
    {
        private readonly ICoreAggregatedValue _aggregatedValue;

        protected override IFieldDefinition FieldDefinition => _aggregatedValue.FieldDefinition;

        public ScriptCoreAggregatedValueGetter(ICoreAggregatedValue aggregatedValue)
        {
            _aggregatedValue = aggregatedValue;
        }

        protected override T GetValue<T>() => _aggregatedValue.GetValue<T>();
    }
}

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Names an aggregation context item whose single result is shown.
    /// </summary>
    public class UngroupedAggregationContextItemProperty : ContextItemProperty
    {
        public UngroupedAggregationContextItemProperty(string contextItemName) : base(contextItemName)
        {
        }
    }
}

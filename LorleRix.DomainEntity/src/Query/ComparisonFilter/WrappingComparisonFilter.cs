namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    /// <summary>
    /// A comparison filter whose actual comparison can be exchanged later (it follows the value of
    /// another field). Until a comparison is set the filter is undefined and restricts nothing.
    /// </summary>
    public class WrappingComparisonFilter : IComparisonFilter
    {
        public IComparisonFilter WrappedComparisonFilter { get; set; }

        public FieldName FieldName => WrappedComparisonFilter?.FieldName;

        public ComparisonOperator Operator => WrappedComparisonFilter?.Operator ?? default(ComparisonOperator);

        public bool IsSatisfiedBy(IDataObject dataObject)
        {
            return WrappedComparisonFilter?.IsSatisfiedBy(dataObject) ?? true;
        }

        public IQueryFilter Clone()
        {
            return new WrappingComparisonFilter { WrappedComparisonFilter = WrappedComparisonFilter?.Clone() as IComparisonFilter };
        }
    }
}

using DorvaLin.Core.Base.Resource;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// One named group of an aggregation: the records matching Where, shown with its label and
    /// colour.
    /// </summary>
    public class AggregationGroupDefinition
    {
        public string Name { get; }

        public string Label { get; set; }

        public Color? Color { get; set; }

        public IQueryFilter Where { get; set; }

        public AggregationGroupDefinition(string name)
        {
            Name = name;
        }
    }
}

/*
 * Keeps a wrapping comparison filter in step with a field on another context item's data object.
 * Each Update reads the foreign field's current value and asks the query filter factory for a new
 * comparison on the source field using that value. The result replaces the filter held inside the
 * shared wrapper. The base class resolves the foreign field and runs the reload action when it
 * changes.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.Framework.Context.Processor
{
    public class ForeignQueryFilterElement : ForeignQueryElementBase
    {
        private readonly IQueryFilterFactory _queryFilterFactory;
        private readonly WrappingComparisonFilter _wrappingComparisonFilter;
        private readonly ObjectType _objectType;
        private readonly FieldName _sourceFieldName;
        private readonly IFieldDefinition _sourceFieldDefinition;
        private readonly ComparisonOperator _comparisonOperator;

        public ForeignQueryFilterElement(
            IQueryFilterFactory queryFilterFactory,
            WrappingComparisonFilter comparisonFilter,
            ObjectType objectType, FieldName sourceFieldName, IFieldDefinition sourceFieldDefinition, ComparisonOperator comparisonOperator,
            IContextItemWithDataObject dataObjectContextItem, FieldName dataObjectFieldName, Action reloadAction) :
            base(dataObjectContextItem, dataObjectFieldName, reloadAction)
        {
            _queryFilterFactory = queryFilterFactory;
            _wrappingComparisonFilter = comparisonFilter;
            _objectType = objectType;
            _sourceFieldName = sourceFieldName;
            _sourceFieldDefinition = sourceFieldDefinition;
            _comparisonOperator = comparisonOperator;
        }

        public override void Update() => UpdateWrappedComparisonFilter();

        private void UpdateWrappedComparisonFilter() => _wrappingComparisonFilter.WrappedComparisonFilter = CreateWrappedComparisonFilter();

        private IComparisonFilter CreateWrappedComparisonFilter()
        {
            // Reading ForeignField resolves and subscribes to the field on first use. It throws an
            // unsatisfiable-query placeholder exception if the data object lacks the field, and
            // the value passed on may be null.
            var data = ForeignField.GetValue<object>();
            return _queryFilterFactory.CreateComparisonFilter(_objectType.Name, _sourceFieldName, _sourceFieldDefinition, _comparisonOperator,
                data);
        }
    }
}

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Aggregation
{
    /// <summary>
    /// Represents an ungrouped aggregation value.
    /// </summary>
    public class CoreUngroupedAggregation : ICoreUngroupedAggregation
    {
        private readonly IValueFormatterService _valueFormatterService;
        private readonly ObjectType _objectType;

        public ICoreAggregatedValue Value { get; }
        public AggregationFunction Function { get; }
        public IFieldDefinition ValueFieldDefinition { get; }

        /// <summary>
        /// Creates a new COREUngroupedAggregation instance from an AggregatedValue
        /// delivered by the backend.
        /// </summary>
        /// <param name="valueFormatterService">The IValueFormatterService to use.</param>
        /// <param name="aggregatedValue">The AggregatedValue delivered by the backend.</param>
        /// <param name="function">The aggregation function which produced the value.</param>
        /// <param name="objectType">The aggregated object type.</param>
        /// <param name="fieldDefinition">The aggregated field definition.</param>
        public CoreUngroupedAggregation(IValueFormatterService valueFormatterService, AggregatedValue aggregatedValue, AggregationFunction function, ObjectType objectType, IFieldDefinition fieldDefinition)
        {
            // The formatter and object type are kept so that FormatValue can format arbitrary
            // values the same way as the wrapped aggregated value.
            _valueFormatterService = valueFormatterService;
            _objectType = objectType;

            Function = function;
            _objectType = objectType;
            ValueFieldDefinition = fieldDefinition;
            // The single aggregated value is wrapped using the same field definition that
            // FormatValue uses, so both produce consistent formatting.
            Value = new CoreAggregatedValue(_valueFormatterService, aggregatedValue, objectType, fieldDefinition);
        }

        /// <summary>
        /// The value is formatted against the aggregated field's definition; it does not need to
        /// come from Value.
        /// </summary>
        public string FormatValue(object value, CoreAggregatedValueFormatOptions formatOptions = null)
        {
            return CoreAggregatedValue.FormatValue(_valueFormatterService, value, _objectType, ValueFieldDefinition, formatOptions);
        }
    }
}

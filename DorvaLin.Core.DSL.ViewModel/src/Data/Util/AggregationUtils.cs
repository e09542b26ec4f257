/*
 * Maps DSL aggregation functions to backend grouped-value aggregations and finds the field
 * definitions that describe an aggregated result or a grouping column. The Try methods return a
 * bool with an out parameter. The backend mapping yields null for functions it does not handle.
 * The field lookups go through the object type definition repository and fail when an input is
 * null or the type or field is not found. COUNT never consults the repository and gets a synthetic
 * integer field.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class AggregationUtils
    {
        /// <summary>
        /// Turns the nullable mapping into the Try pattern; on failure the out value is the enum's
        /// default, so callers must check the return value rather than the out value.
        /// </summary>
        public static bool TryGetBackendAggregationFunction(AggregationFunction function, out GroupedValueAggregation backendAggregation)
        {
            var maybeBackendFunction = GetBackendAggregationFunction(function);

            backendAggregation = maybeBackendFunction.GetValueOrDefault();
            return maybeBackendFunction.HasValue;
        }

        /// <summary>
        /// Any AggregationFunction not listed in the switch falls through to null; note that
        /// Average maps to Avg.
        /// </summary>
        public static GroupedValueAggregation? GetBackendAggregationFunction(AggregationFunction function)
        {
            switch (function)
            {
                case AggregationFunction.Count:
                    return GroupedValueAggregation.Count;

                case AggregationFunction.Min:
                    return GroupedValueAggregation.Min;

                case AggregationFunction.Max:
                    return GroupedValueAggregation.Max;

                case AggregationFunction.Average:
                    return GroupedValueAggregation.Avg;

                case AggregationFunction.Sum:
                    return GroupedValueAggregation.Sum;
            }

            return null;
        }

        public static bool TryGetAggregatedFieldDefinition(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ObjectType objectType, FieldName aggregatedFieldName, AggregationFunction function, out IFieldDefinition aggregatedFieldDefinition)
        {
            aggregatedFieldDefinition = null;
            // COUNT is handled before the null checks, so it succeeds even with a null repository,
            // object type or field name, and yields a new integer field named COUNT.
            if (function == AggregationFunction.Count)
            {
                aggregatedFieldDefinition = new FieldDefinition((FieldName)"COUNT", FieldType.Integer, CustomFieldType.None);
                return true;
            }
            if (objectTypeDefinitionRepository != null && aggregatedFieldName != null && objectType != null)
            {
                if (objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDef))
                {
                    if (objectTypeDef.Fields.TryGetValue(aggregatedFieldName, out var fieldDef))
                    {
                        // AVG over an Int or Long field is shown as DOUBLE, so its fraction is kept;
                        // MIN, MAX and SUM keep the source definition unchanged.
                        if (function == AggregationFunction.Average
                            && (fieldDef.FieldType == FieldType.Int || fieldDef.FieldType == FieldType.Long))
                        {
                            aggregatedFieldDefinition = new MutableFieldDefinition(fieldDef, null)
                            {
                                FieldType = FieldType.Double
                            };
                        }
                        else
                            aggregatedFieldDefinition = fieldDef;
                    }
                }
            }

            // Success depends only on whether a definition was found: null inputs, an unknown
            // object type or an unknown field name all give false with a null out value.
            return aggregatedFieldDefinition != null;
        }

        /// <summary>
        /// Same lookup as for aggregated fields, but with no function-based type change: the group
        /// field's definition is returned as found.
        /// </summary>
        public static bool TryGetGroupFieldDefinition(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ObjectType objectType, FieldName groupFieldName, out IFieldDefinition groupFieldDefinition)
        {
            groupFieldDefinition = null;
            if (objectTypeDefinitionRepository != null && groupFieldName != null && objectType != null)
            {
                if (objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDef))
                {
                    if (objectTypeDef.Fields.TryGetValue(groupFieldName, out var fieldDef))
                    {
                        groupFieldDefinition = fieldDef;
                    }
                }
            }
            return groupFieldDefinition != null;
        }
    }
}

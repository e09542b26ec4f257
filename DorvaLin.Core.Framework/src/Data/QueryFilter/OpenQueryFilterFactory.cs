using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;


namespace DorvaLin.Core.Framework.Data.QueryFilter
{
    public class OpenQueryFilterFactory : QueryFilterFactoryBase
    {
        public override IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, IPossibleValue possibleValue)
        {
            object value = possibleValue?.GetDatabaseValue<object>();

            // For Custom Code definition select lists the SelectValueType is "Custom",
            // but the DataBaseValue of the possible value is a GUID, which differs from there handling in Siebel,
            // since here is acts as a GUID value.
            GUID fromGuid = value as GUID;
            // A GUID value is always filtered as a Gguid, whatever the field definition's own
            // type is.
            if (fromGuid != null)
            {
                return CreateComparisonFilter(objectTypeName, fieldName, FieldType.Gguid,
                    comparisonOperator, fromGuid);
            }

            string fromString = value as string;
            if (fromString != null)
            {
                GUID fromStringGuid;
                // A string becomes a GUID filter only when the field is a selection value list and
                // the text parses; any other string falls through to a free-text comparison.
                if (fieldDefinition.IsSelectionValueListField() 
                        && GUID.TryParse(fromString, out fromStringGuid))
                {
                    return CreateComparisonFilter(objectTypeName, fieldName, FieldType.Gguid,
                        comparisonOperator, fromStringGuid);
                }

                return CreateComparisonFilter(objectTypeName, fieldName, FieldType.Text,
                    comparisonOperator, fromString);
            }

            // Any other value, null included, is filtered by the field definition's own type.
            return CreateComparisonFilter(objectTypeName, fieldName, fieldDefinition.FieldType, comparisonOperator, value);
        }
    }
}

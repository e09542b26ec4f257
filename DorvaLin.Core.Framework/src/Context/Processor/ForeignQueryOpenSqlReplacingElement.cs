using System;
using System.Globalization;
using System.Text.RegularExpressions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query.OpenSqlFilter;

namespace DorvaLin.Core.Framework.Context.Processor
{
    /// <summary>
    /// Rewrites references of the form TableName.FieldName in the SQL of RootNode into a literal of
    /// the foreign field's current value.
    /// </summary>
    public class ForeignQueryOpenSqlReplacingElement : ForeignQueryElementBase
    {
        private readonly OpenSqlTableFieldNode _tableFieldNode;
        private readonly IFieldDefinition _sourceFieldDefinition;
        private static readonly ILogger Logger = LogManager.Get<ForeignQueryOpenSqlReplacingElement>();

        public ForeignQueryOpenSqlReplacingElement(
            OpenSqlTableFieldNode tableFieldNode, IFieldDefinition sourceFieldDefinition,
            IContextItemWithDataObject dataObjectContextItem, Action reloadAction)
            : base(dataObjectContextItem, (FieldName)tableFieldNode.FieldName, reloadAction)
        {
            _tableFieldNode = tableFieldNode;
            _sourceFieldDefinition = sourceFieldDefinition;
        }

        public OpenSqlNodeBase RootNode { get; set; }

        public override void Update()
        {
            // RootNode must be set before Update is called. After the first rewrite the reference
            // is gone from the SQL, so later calls find nothing to replace.
            RootNode.Sql = ReplaceFieldReferences(RootNode.Sql);
        }

        private string ReplaceFieldReferences(string sql)
        {
            var dataObjectFieldValue = ForeignField.GetValue<object>();

            // Check if the underlying data object field has a value.
            // If not, replace the reference with the NULL word for comparisons.
            if (dataObjectFieldValue == null)
                return ReplaceFieldReferencesWithNull(sql);

            // Get replacement value and replace the field references.
            return ReplaceFieldReferencesWithValue(sql, dataObjectFieldValue);
        }

        private string ReplaceFieldReferencesWithNull(string sql)
        {
            // Some special handling for comparison with NULL.
            // The last word for the special comparisons is important because otherwise everything would be replaced.

            // Replace comparison not equal.
            sql = ReplaceField(sql, "!=", "IS NOT NULL");
            // Replace comparison equal.
            sql = ReplaceField(sql, "=", "IS NULL");
            // Replace replace not like.
            sql = ReplaceField(sql, @"NOT\s+LIKE", "IS NOT NULL");
            // Replace like.
            sql = ReplaceField(sql, "LIKE", "IS NULL");

            // Replace straight comparison (e.g. DOQ_SALDO BETWEEN ... AND ...).
            sql = ReplaceField(sql, string.Empty, GetDefaultNullFieldValue());

            return sql;
        }

        private string ReplaceFieldReferencesWithValue(string sql, object dataObjectFieldValue)
        {
            // Get replacement value string based on the source field value.
            string replacementFieldValue = GetReplacementFieldValue(dataObjectFieldValue);

            // Replace straight comparison (e.g. DOQ_SALDO BETWEEN ... AND ...).
            return ReplaceField(sql, string.Empty, replacementFieldValue);
        }

        private string GetReplacementFieldValue(object dataObjectFieldValue)
        {
            try
            {
                // Convert source value to string.
                switch (_sourceFieldDefinition.FieldType)
                {
                    case FieldType.Boolean:
                        return (bool)dataObjectFieldValue ? "true" : "false";

                    case FieldType.DateTime:
                        return BackendDateTimeUtils.FormatAsBackendUtcDateTimeString((DateTime)dataObjectFieldValue);

                    case FieldType.Currency:
                    case FieldType.Decimal:
                        return ((decimal)dataObjectFieldValue).ToString(CultureInfo.InvariantCulture);

                    case FieldType.Link:
                        // An unparsable reference becomes an empty string literal, so the SQL
                        // stays valid.
                        if (!LorleRix.DomainEntity.GUID.TryParse(dataObjectFieldValue.ToString(), out LorleRix.DomainEntity.GUID guid))
                            return "''";

                        return guid.AsHexadecimal;

                    case FieldType.Int:
                    case FieldType.Suggestions:
                        // Integers and domain selections are written with ToString(), which uses
                        // the current culture, while decimals use the invariant culture.
                        return Convert.ToInt32(dataObjectFieldValue).ToString();

                    case FieldType.Long:
                        return Convert.ToInt64(dataObjectFieldValue).ToString();

                    case FieldType.Text:
                        // Only text types are quoted and escaped; the other types are written as
                        // bare literals.
                        return EscapeReplacementString(dataObjectFieldValue.ToString());

                    case FieldType.UserId:
                        // Sorry, not supported.
                        return "''";

                    default:
                        // No matter if they are supported or not, return that string empty value.
                        return "''";
                }
            }
            catch (Exception exception)
            {
                // Every conversion failure, such as an invalid cast, is logged and replaced by an
                // empty string literal so the query can still run.
                Logger.Error($"Cannot create replacement field value for \"{dataObjectFieldValue}\".", exception);
                return "''";
            }
        }

        private string GetDefaultNullFieldValue()
        {
            // Based on the source field type we use null, false or an empty string as the replacement value.
            switch (_sourceFieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    return "false";

                case FieldType.Currency:
                case FieldType.Decimal:
                case FieldType.Int:
                case FieldType.Long:
                case FieldType.Suggestions:
                    return "0";

                default:
                    return "''";
            }
        }

        private string EscapeReplacementString(string replacementFieldValue)
        {
            // Escape any single quote values in the replacement field value.
            string escapedFieldValue = replacementFieldValue.Replace("'", "''");
            // Return string with escaped value an the delimiting quote characters.
            return '\'' + escapedFieldValue + '\'';
        }

        private string ReplaceField(string sql, string sqlOperator, string replacementValue)
        {
            // Replace the field name in the SQL clause with the generic replacement string with the right operator.
            string regex;

            // Create regex based on an empty string. If empty, we only match the pure word with its word boundaries.
            if (string.IsNullOrEmpty(sqlOperator))
                regex = $@"\b{_tableFieldNode.TableName}\.{_tableFieldNode.FieldName}\b";

            // Allow white spaces between the sql operator and the table/field reference.
            else
                regex = $@"{sqlOperator}\s+{_tableFieldNode.TableName}\.{_tableFieldNode.FieldName}\b";

            // The replacement value is inserted literally, so '$' in field values is not read as a substitution.
            return Regex.Replace(sql, regex, match => replacementValue, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }
    }
}

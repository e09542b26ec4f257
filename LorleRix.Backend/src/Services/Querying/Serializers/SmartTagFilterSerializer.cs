/*
 * Builds a filter that joins with AND one IsTaggedWith call per smart tag on the given table,
 * passing each tag's type, source, category and value as named parameters when they are set.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using LorleRix.DomainEntity.Tagging;
 
namespace LorleRix.Backend.Services.Querying.Serializers
{
    public class SmartTagFilterSerializer : ISmartTagFilterSerializer
    {
        public string Serialize(string tableName, IEnumerable<SmartTag> smartTags)
        {
            // An empty table name or a null tag list gives an empty string.
            if (string.IsNullOrEmpty(tableName) || smartTags == null)
            {
                return string.Empty;
            }
 
            return string.Join(" AND ", smartTags.Select(tag => BuildWhereIsTaggedWithSql(tableName, tag)).NotNull());
        }
 
        private string BuildWhereIsTaggedWithSql(string tableName, SmartTag smartTag)
        {
            var parameters = BuildParameters(smartTag);

            string parametersString = string.Join(", ", parameters);

            // A tag with no set parameters yields null instead of an empty call.
            if (string.IsNullOrEmpty(parametersString))
            {
                return null;
            }
 
            // For table Doc and a tag of type Unknown with source a and value x'y, this gives
            // "Doc.IsTaggedWith(source='a', value='x''y')".
            return tableName + ".IsTaggedWith(" + parametersString + ")";
        }
 
        private IEnumerable<string> BuildParameters(SmartTag smartTag)
        {
            if (smartTag.Type != SmartTagType.Unknown)
            {
                // A type of Unknown adds no tagtype parameter.
                yield return $@"tagtype='{smartTag.Type.ToStringValue()}'";
            }

            if (!string.IsNullOrEmpty(smartTag.Source))
            {
                yield return $@"source='{Escape(smartTag.Source)}'";
            }

            if (!string.IsNullOrEmpty(smartTag.Category))
            {
                yield return $@"category='{Escape(smartTag.Category)}'";
            }

            if (!string.IsNullOrEmpty(smartTag.Value))
            {
                yield return $@"value='{Escape(smartTag.Value)}'";
            }
        }
 
        private string Escape(string value)
        {
            // Quotes and backslashes are both doubled, so a\b becomes a\\b.
            return value
                .Replace("'", "''")
                .Replace(@"\", @"\\");
        }
    }
}

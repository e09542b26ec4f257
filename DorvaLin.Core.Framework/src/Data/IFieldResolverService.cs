/*
 * Resolves which field names to load for an object type: the database fields behind given names,
 * the fields a list needs, optionally with a summary configuration, and those for a table with
 * given columns.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.Framework.Data
{
    public interface IFieldResolverService
    {
        IReadOnlyCollection<FieldName> ResolveDatabaseFields(ObjectType objectType, IEnumerable<FieldName> fieldNames);

        IReadOnlyCollection<FieldName> ResolveFieldsForList(ObjectType objectType);

        IReadOnlyCollection<FieldName> ResolveFieldsForList(ObjectType objectType, SummaryConfiguration summaryConfiguration);

        IReadOnlyCollection<FieldName> ResolveFieldsForTable(
            ObjectType objectType, SummaryConfiguration summaryConfiguration, IEnumerable<FieldName> columns);
    }
}

/*
 * Prunes a query's filter down to comparisons on fields that the schema lets the caller read for
 * the queried object type. Process picks the first schema matching the object type and does
 * nothing when none matches. Traverse then walks the tree, drops comparisons rejected by
 * CheckComparisonFilterPermissions and collapses logic nodes that lose children. For virtual SQL
 * functions, write-only parameters are stripped from the function object itself.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    public class FieldPermissionQueryModifier : IQueryModifier
    {
        private readonly List<Schema> _schemas;

        public FieldPermissionQueryModifier(List<Schema> schemas)
        {
            _schemas = schemas;
        }

        public void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            var schema = _schemas.FirstOrDefault(x => x.ObjectTypeName == objectTypeName);
            if (schema == null)
            {
                return;
            }

            // Traverse can return null, so the query ends up with no filter when every comparison
            // is removed.
            query.Filter = Traverse(query.Filter, schema.ToList());
        }

        private IQueryFilter Traverse(IQueryFilter queryFilter, List<FieldDescription> availableFields)
        {
            if (queryFilter is LogicFilter)
            {
                var subFilters = ((LogicFilter)queryFilter).SubFilters.Select(subFilter => Traverse(subFilter, availableFields)).Where(subFilter => subFilter != null).ToArray();

                // A logic node with no surviving child disappears; a single survivor replaces the
                // node, e.g. And(a, b) with b rejected becomes just a.
                if (!subFilters.Any()) return null;
                return subFilters.Length == 1 ? subFilters[0] : new LogicFilter(((LogicFilter)queryFilter).LogicType, subFilters);
            }

            if (queryFilter is IComparisonFilter)
            {
                var filter = (IComparisonFilter)queryFilter;
                if (!CheckComparisonFilterPermissions(filter, availableFields))
                {
                    return null;
                }
                return filter;
            }

            // Filters that are neither logic nor comparison filters, including null, are dropped.
            return null;
        }


        private bool CheckComparisonFilterPermissions(IComparisonFilter filter, List<FieldDescription> availableFields)
        {
            var fieldName = filter.FieldName as VirtualSqlFunction;
            if (fieldName != null)
            {
                // Changes the function in place; the comparison is kept as long as at least one
                // parameter survives.
                FilterVirtualSqlFunctionFields(fieldName, availableFields);
                if (fieldName.FieldNames.Count == 0)
                {
                    return false;
                }
                return true;
            }

            var field = availableFields.FirstOrDefault(f => f.FieldName == filter.FieldName);

            // A plain field must be in the schema with a right ordered above WriteOnly; fields not
            // in the schema are rejected.
            if (field != null && field.Right > FieldRight.WriteOnly) return true;

            return false;
        }

        private void FilterVirtualSqlFunctionFields(VirtualSqlFunction function, List<FieldDescription> availableFields)
        {
            var fieldNamesToRemove = new List<FieldName>();

            foreach (var fieldName in function.FieldNames)
            {
                var field = availableFields.FirstOrDefault(af => af.FieldName == fieldName);

                if (field != null && field.Right == FieldRight.WriteOnly)
                {
                    fieldNamesToRemove.Add(fieldName);
                }
            }

            // Removal runs after the scan so FieldNames isn't changed while it is enumerated;
            // fields missing from the schema stay.
            foreach (var fieldName in fieldNamesToRemove)
            {
                function.RemoveParameter(fieldName);
            }
        }
    }
}

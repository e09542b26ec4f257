/*
 * Rewrites string comparisons on selection-value list fields into comparisons against selection
 * value GUIDs. A filter qualifies when it names a field, has a non-empty value and uses Equal or
 * NotEqual. Its field description in the object type's schema must also have type
 * SELECTIONVALUELIST and possible values. The value is split at commas, and each part is taken
 * either as a GUID or as the display id of a possible value whose database value parses as a GUID.
 * The parts are combined with Or for Equal and with And for NotEqual.
 */
using System.Collections.Generic;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema;
using System;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public class SelectionValueQueryModifierOpen : FilterVisitingQueryModifierBase<StringComparisonFilter>
    {
        public SelectionValueQueryModifierOpen(IBackendSession backendSession) : base(backendSession) { }

        protected override bool ShouldProcessFilter(StringComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return IsSelectionValueFilter(filter, objectTypeMetadata);
        }

        protected override IQueryFilter ProcessFilter(StringComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return CreateSelectionValueFilterWithGuid(filter, objectTypeMetadata);
        }

        private bool IsSelectionValueFilter(StringComparisonFilter stringComparisonFilter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return stringComparisonFilter.FieldName != null &&
                    !string.IsNullOrEmpty(stringComparisonFilter.Value) &&
                    TryGetFieldDescription(objectTypeMetadata, stringComparisonFilter, out var fieldDescription) &&
                    fieldDescription.FieldTypeName == "SELECTIONVALUELIST" &&
                    fieldDescription.PossibleValues != null &&

                    // the following operators are the only ones we can use in the filter
                    (stringComparisonFilter.Operator == ComparisonOperator.Equal || stringComparisonFilter.Operator == ComparisonOperator.NotEqual);
        }

        private IQueryFilter CreateSelectionValueFilterWithGuid(StringComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            if (!TryGetFieldDescription(objectTypeMetadata, filter, out var fieldDescription))
            {
                fieldDescription = null;
            }

            // Split does not trim, so any spaces around the commas stay part of each value passed
            // on.
            var selectionValueGuids = filter.Value.Split(',');
            var useOrLogic = filter.Operator == ComparisonOperator.Equal;

            var count = selectionValueGuids.Length;
            var filters = new List<IQueryFilter>();
            foreach (var selectionValueGuid in selectionValueGuids)
            {
                // A single unresolvable part leaves the whole original string filter in place,
                // rather than converting only some of the parts.
                if (!TryGetSelectionValueGuid(fieldDescription, selectionValueGuid, out var guid))
                {
                    // fall back to the original filter
                    return filter;
                }

                filters.Add(new SelectionValueComparisonFilter(filter.FieldName, filter.Operator, guid));
            }

            // The value was checked to be non-empty, so Split yields at least one part here.
            if(count == 1)
            {
                // if there is just one we do not need the logic
                return filters[0];
            }
            else
            {
                // Example: "a,b" with Equal becomes Or(field = a, field = b), matching either
                // value; with NotEqual it becomes And(field != a, field != b), excluding both.
                var logicType = useOrLogic ? LogicFilterType.Or : LogicFilterType.And;
                return new LogicFilter(logicType, filters);
            }
        }

        /// <summary>
        /// A value that parses directly as a GUID is used without the field description, so this
        /// still works when the description lookup failed and fieldDescription is null.
        /// </summary>
        private bool TryGetSelectionValueGuid(FieldDescription fieldDescription, string value, out GUID guid)
        {
            if (GUID.TryParse(value, out guid))
            {
                return true;
            }

            var possibleValue = fieldDescription?.PossibleValues?.FindByDisplayId(value);
            if (possibleValue == null)
            {
                return false;
            }

            return GUID.TryParse(possibleValue.GetDatabaseValue<string>(), out guid);
        }

        /// <summary>
        /// The field is looked up in this object type's schema only when its prefix is empty,
        /// equals this object type, or is a target type. Any other prefix gives no description, so
        /// the filter is not rewritten.
        /// </summary>
        private bool TryGetFieldDescription(BackendObjectTypeMetadata objectTypeMetadata, StringComparisonFilter filter, out FieldDescription fieldDescription)
        {
            filter.FieldName.ExtractObjectTypeNameAndFieldName(out ObjectTypeName objectTypeName, out FieldName fieldName);
            if (string.IsNullOrEmpty(objectTypeName) || objectTypeName == objectTypeMetadata.ObjectTypeName || objectTypeName.IsTargetType())
            {
                return objectTypeMetadata.Schema.TryGetFieldDescription(fieldName, out fieldDescription);
            }

            fieldDescription = null;
            return false;
        }
    }
}

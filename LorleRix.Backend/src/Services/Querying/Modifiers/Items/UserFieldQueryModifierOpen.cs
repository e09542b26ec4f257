/*
 * Turns text filters on USERID fields into numeric comparisons against permission owner oids.
 * ShouldProcessFilter accepts only non-empty Equals or NotEquals filters whose field resolves to a
 * USERID field description, and ProcessFilter then looks the filter's text up among the session's
 * users, groups and resources. A match yields a LongComparisonFilter with the same field name and
 * operator; no match keeps the original filter. The owner lists are read from session metadata on
 * every conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    /// <summary>
    /// Replaces a user display name in Equals or NotEquals filters on USERID fields with the
    /// numeric oid of the matching permission owner.
    /// </summary>
    public class UserFieldQueryModifierOpen : FilterVisitingQueryModifierBase<StringComparisonFilter>
    {
        /// <summary>
        /// Kept so the owner lists in session metadata can be read when a filter is converted.
        /// </summary>
        private readonly IBackendSession _backendSession;

        public UserFieldQueryModifierOpen(IBackendSession backendSession) : base(backendSession)
        {
            _backendSession = backendSession;
        }

        protected override bool ShouldProcessFilter(StringComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return IsUserFieldValueFilter(filter, objectTypeMetadata);
        }

        protected override IQueryFilter ProcessFilter(StringComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return ExchangeDisplayNameWithOid(filter);
        }

        private bool IsUserFieldValueFilter(StringComparisonFilter stringComparisonFilter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            // The null check on FieldName must come first, because field lookup parses FieldName,
            // and short-circuiting ensures fieldDescription is read only after a successful
            // lookup. Other operators are left untouched.
            return stringComparisonFilter.FieldName != null &&
                    !String.IsNullOrEmpty(stringComparisonFilter.Value) &&
                    TryGetFieldDescription(objectTypeMetadata, stringComparisonFilter, out var fieldDescription) &&
                    fieldDescription.FieldTypeName == "USERID" &&
                   (stringComparisonFilter.Operator == ComparisonOperator.Equal || stringComparisonFilter.Operator == ComparisonOperator.NotEqual);
        }

        private bool TryGetFieldDescription(BackendObjectTypeMetadata objectTypeMetadata, IComparisonFilter filter, out FieldDescription fieldDescription)
        {
            filter.FieldName.ExtractObjectTypeNameAndFieldName(out ObjectTypeName objectTypeName, out FieldName fieldName);
            // A name qualified with some other, non-target type is not resolved, so that filter
            // stays a text filter.
            if (string.IsNullOrEmpty(objectTypeName) || objectTypeName == objectTypeMetadata.ObjectTypeName || objectTypeName.IsTargetType())
            {
                return objectTypeMetadata.Schema.TryGetFieldDescription(fieldName, out fieldDescription);
            }

            fieldDescription = null;
            return false;
        }

        /// <summary>
        /// Example: Equal "admins" matching a group with oid 42 becomes a comparison of the same
        /// field with Equal against 42; NotEqual is carried over the same way.
        /// </summary>
        private IQueryFilter ExchangeDisplayNameWithOid(StringComparisonFilter filter)
        {
            // When no owner matches, the original text filter is kept as it is.
            return TryGetOidFromDisplayName(filter.Value, out var permissionOid)
                ? new LongComparisonFilter(filter.FieldName, filter.Operator, permissionOid)
                : (IQueryFilter)filter;
        }

        /// <summary>
        /// displayName is captured by the local function, so all three lookups compare against the
        /// same text.
        /// </summary>
        private bool TryGetOidFromDisplayName(string displayName, out int permissionOid)
        {
            // Users are searched before groups, and groups before resources. The first
            // case-insensitive display-name match wins, so a name shared across these lists
            // resolves to the user.
            return TryGetPermissionOid(_backendSession.Metadata.Users, out permissionOid) ||
                TryGetPermissionOid(_backendSession.Metadata.Groups, out permissionOid) ||
                TryGetPermissionOid(_backendSession.Metadata.Resources, out permissionOid);

            bool TryGetPermissionOid(IEnumerable<IPermissionObject> permissionOwners, out int oid)
            {
                // Reset so the out value is 0 on every failed lookup; a later list's lookup
                // overwrites it.
                oid = 0;
                // A null list is treated as no match, so the search moves on to the next list
                // instead of failing.
                if (string.IsNullOrEmpty(displayName) || permissionOwners == null)
                {
                    return false;
                }

                // Within one list, duplicate display names resolve to the first owner in
                // enumeration order.
                var permissionOwner = permissionOwners.FirstOrDefault(owner => string.Equals(owner.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
                if (permissionOwner == null)
                {
                    return false;
                }

                oid = permissionOwner.Oid;
                return true;
            }
        }
    }
}

/*
 * Decides whether a user selection field is prefixed with a domain. That needs the general setting
 * PrefixUserSelectionWithDomain plus the field's presence in a fixed per-object-type table; any
 * type or field outside the table answers false.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.Backend.Session;

namespace LorleRix.Backend.Services.Users
{
    public class GwBackendUserFieldHandler : IBackendUserFieldHandler
    {
        private readonly IBackendSession _backendSession;

        /// <summary>
        /// Fixed table of user fields eligible for domain prefixing, keyed by object type; types
        /// not listed have none.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, HashSet<FieldName>> _prefixedUserFields = new Dictionary<ObjectTypeName, HashSet<FieldName>>
        {
            { ObjectTypeNames.Project, new HashSet<FieldName>{ FieldNames.Project.ProjectOwner, FieldNames.Project.ProjectDeputy } },
            { ObjectTypeNames.Product, new HashSet<FieldName>{ FieldNames.Product.ProductManager, FieldNames.Product.Deputy } },
            { ObjectTypeNames.Opportunity, new HashSet<FieldName>{ FieldNames.Opportunity.AttorneyInFact, FieldNames.Opportunity.PersonInCharge } },
            { ObjectTypeNames.Address, new HashSet<FieldName>{ FieldNames.Address.Trustee } },
            { ObjectTypeNames.Lead, new HashSet<FieldName>{ FieldNames.Lead.Owner, FieldNames.Lead.AcquireUser } },
        };

        public GwBackendUserFieldHandler(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }

        public bool DomainPrefixingEnabledForField(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            // Reads GeneralSettings on every call, so it follows the session's current metadata;
            // the setting is checked before the table.
            return _backendSession.Metadata.GeneralSettings.PrefixUserSelectionWithDomain &&
                _prefixedUserFields.TryGetValue(objectTypeName, out var prefixedFields) &&
                prefixedFields.Contains(fieldName);
        }
    }
}

/*
 * Maps dossier types to their data types and captions, and works out which dossier type applies to
 * a data object. An address qualifies for a company or contact-person dossier only when it belongs
 * to an organization. A company address is its own organization, while a contact-person address
 * points to one through its primary-organisation field. GetActiveDossierType and
 * GetDefaultDossierType follow the same decision path. The active variant also honours the dossier
 * view stored for each kind in the application states.
 */
using System;
using LorleRix.DomainEntity;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data
{
    public static class DossierExtensions
    {
        public static DossierDataType GetDataType([NotNull] this DossierType dossierType)
        {
            // Company and contact-person dossiers carry the same data as a regular dossier; only
            // the two address scopes have their own data type.
            switch (dossierType)
            {
                case DossierType.Regular:
                case DossierType.Company:
                case DossierType.ContactPerson:
                    return DossierDataType.Regular;

                case DossierType.AddressOverall:
                    return DossierDataType.AddressOverall;

                case DossierType.AddressCorporateGroup:
                    return DossierDataType.AddressCorporateGroup;

                default:
                    // Any other enum value, such as an integer cast to DossierType, throws instead
                    // of being mapped.
                    throw new ArgumentOutOfRangeException(nameof(dossierType), dossierType, null);
            }
        }

        /// <summary>
        /// Regular (no dossier type) and any unlisted value fall back to the generic dossier caption instead of
        /// throwing.
        /// </summary>
        public static string GetCaption([NotNull] this DossierType dossierType)
        {
            switch (dossierType)
            {
                case DossierType.ContactPerson:
                    return Strings.DossierAddressContactPersonScope;

                case DossierType.Company:
                    return Strings.DossierAddressCompanyScope;

                case DossierType.AddressCorporateGroup:
                    return Strings.DossierAddressCorporateScope;

                case DossierType.AddressOverall:
                    return Strings.DossierAddressOverallScope;

                default:
                    return Strings.DossierCaption;
            }
        }

        /// <summary>
        /// Returns Regular for null, non-address objects, or addresses without an organization.
        /// Otherwise it uses the view stored in the application states, or the company or
        /// contact-person default when no states are given.
        /// </summary>
        public static DossierType GetActiveDossierType(ICoreDataObject coreDataObject, IApplicationStates applicationStates)
        {
            var objectTypeName = coreDataObject?.ObjectTypeName;
            var isAddress = (string)objectTypeName == "ADDRESS";
            if (!isAddress)
                return DossierType.Regular;

            // For a contact person this is the primary-organisation field, so a contact without
            // one yields Regular.
            var organizationGuid = GetOrganizationGuid(coreDataObject);
            if (organizationGuid == null)
                return DossierType.Regular;

            // A missing or null ISCOMPANY counts as not a company, so the address is treated as a
            // contact person.
            var addressIsCompany = IsCompany(coreDataObject);
            if (!addressIsCompany)
            {
                if (applicationStates == null)
                    return DossierType.ContactPerson;

                // The stored view is returned as is, with no check that it suits a contact person.
                return applicationStates.ContactPersonDossierType.Value;
            }

            if (applicationStates == null)
                return DossierType.Company;

            return applicationStates.CompanyDossierType.Value;
        }

        /// <summary>
        /// Same path as GetActiveDossierType when no application states are given; for example, a
        /// company address with an organization gives Company, and a non-address object gives
        /// Regular.
        /// </summary>
        public static DossierType GetDefaultDossierType(ICoreDataObject coreDataObject)
        {
            var objectTypeName = coreDataObject?.ObjectTypeName;
            var isAddress = (string)objectTypeName == "ADDRESS";
            if (!isAddress)
                return DossierType.Regular;

            var organizationGuid = GetOrganizationGuid(coreDataObject);
            if (organizationGuid == null)
                return DossierType.Regular;

            var addressIsCompany = IsCompany(coreDataObject);
            if (!addressIsCompany)
                return DossierType.ContactPerson;

            return DossierType.Company;
        }

        /// <summary>
        /// Returns null for non-address objects. A company address is its own organization, so its
        /// GGUID is returned, while a contact person yields the PRIMARYORGANISATION string
        /// converted to GUID.
        /// </summary>
        public static GUID GetOrganizationGuid(ICoreDataObject coreDataObject)
        {
            var objectTypeName = coreDataObject?.ObjectTypeName;
            var isAddress = (string)objectTypeName == "ADDRESS";
            if (!isAddress)
                return null;

            var addressIsCompany = IsCompany(coreDataObject);
            if (!addressIsCompany)
                return coreDataObject["PRIMARYORGANISATION"].GetValue<string>();

            return coreDataObject.GGUID;
        }

        public static bool IsCompany(ICoreDataObject coreDataObject)
        {
            // Only an explicit true counts; both null and false mean not a company.
            return coreDataObject["ISCOMPANY"].GetValue<bool?>() == true;
        }
    }
}

/*
 * Supplies product-specific text to the shared UI through IAppSpecificStrings. Most properties are
 * expression-bodied and read AppSpecificTranslations on every access, so each read returns
 * whatever that class gives at that moment. Product name, help URL and protocol scheme are fixed
 * literals in code and are not translated. Three properties use auto-property initializers, so
 * their values are set once when the instance is created and never change afterwards.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.CrossApp.gW.Strings
{
    public class AppSpecificStringsGw : IAppSpecificStrings
    {
        /// <summary>
        /// The property names, spelling included, must match the interface members they implement;
        /// renaming one breaks the implementation.
        /// </summary>
        public string Addres1Caption => AppSpecificTranslations.Addres1Caption;
        
        public string Addres2Caption => AppSpecificTranslations.Addres2Caption;

        public string Addres3Caption => AppSpecificTranslations.Addres3Caption;

        public string AddressCompany => AppSpecificTranslations.AddressCompany;

        public string AddressUnknownCompany => AppSpecificTranslations.AddressUnknownCompany;

        public string AddressAssignCompany => AppSpecificTranslations.AddressAssignCompany;

        public string PermissionOwnersWidgetCaption => AppSpecificTranslations.PermissionOwnersWidgetCaption;

        public string PermissionOwnersWidgetPublic => AppSpecificTranslations.PermissionOwnersWidgetPublic;

        public string PermissionOwnersWidgetPrivate => AppSpecificTranslations.PermissionOwnersWidgetPrivate;

        public string PermissionOwnersWidgetPrivateCheckbox => AppSpecificTranslations.PermissionOwnersWidgetPrivateCheckbox;

        /// <summary>
        /// Initialized once at construction; unlike the captions around it, it is not read from
        /// AppSpecificTranslations.
        /// </summary>
        public string PermissionOwnersWidgetExternalPermissionCaption { get; } = "";

        public string AddressStandardAddress0DisplayValue => AppSpecificTranslations.AddressStandardAddress0DisplayValue;

        public string AddressStandardAddress1DisplayValue => AppSpecificTranslations.AddressStandardAddress1DisplayValue;

        public string AddressStandardAddress2DisplayValue => AppSpecificTranslations.AddressStandardAddress2DisplayValue;

        public string AddressEmail1DisplayValue => AppSpecificTranslations.AddressEmail1DisplayValue;

        public string AddressEmail2DisplayValue => AppSpecificTranslations.AddressEmail2DisplayValue;

        public string AddressDeactivationActivateCompany => AppSpecificTranslations.AddressDeactivationActivateCompany;

        public string AddressDeactivationActivateCompanyWithContactPersonsMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyWithContactPersonsMessage;

        public string AddressDeactivationActivateCompanyWithoutContactPersonsMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyWithoutContactPersonsMessage;

        public string AddressDeactivationActivateCompanyOfflineMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyOfflineMessage;

        public string AddressDeactivationDeactivateCompany => AppSpecificTranslations.AddressDeactivationDeactivateCompany;

        public string AddressDeactivationDeactivateCompanyWithContactPersonsMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyWithContactPersonsMessage;

        public string AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage;

        public string AddressDeactivationDeactivateCompanyOfflineMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyOfflineMessage;

        /// <summary>
        /// The $LANG_DE_EN token is part of the literal; nothing in this class replaces it.
        /// </summary>
        public string OnlineHelpUrl => "https://help.vendor.example/$LANG_DE_EN/MobileApps/index.html";

        /// <summary>
        /// A fixed literal, returned the same in every language.
        /// </summary>
        public string ProductName => "Vendor genesisWorld";

        /// <summary>
        /// Login screen texts come from the translations like the captions above.
        /// </summary>
        public string LoginFragmentQrCodeMessageText => AppSpecificTranslations.LoginFragmentQrCodeMessageText;

        public string LoginFragmentTypeSelectionDemo => AppSpecificTranslations.LoginFragmentTypeSelectionDemo;

        /// <summary>
        /// Set once at construction, like the other two initialized properties.
        /// </summary>
        public string LoginProductLinkUrl { get; } = "";

        /// <summary>
        /// A URI built with this scheme would begin "gw-mobile:".
        /// </summary>
        public string ProtocolScheme => "gw-mobile";

        /// <summary>
        /// Label text for the database tenant.
        /// </summary>
        public string DatabaseTenantLabel => AppSpecificTranslations.DatabaseTenantLabel;

        /// <summary>
        /// Set once at construction, like the other two initialized properties.
        /// </summary>
        public string LoginFragmentTypeSelectionProductWebLink { get; } = String.Empty;
    }
}

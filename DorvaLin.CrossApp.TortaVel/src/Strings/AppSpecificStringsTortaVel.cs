/*
 * Supplies product-specific texts for the shared core. Most properties forward to
 * AppSpecificTranslations on every read and keep no value of their own. Product name, protocol
 * scheme and the two links are fixed literals. The last caption is an auto-property set once when
 * the instance is created. The class holds no other state, so registering it as a singleton shares
 * nothing that changes.
 */
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.CrossApp.TortaVel.Strings
{
    /// <summary>
    /// Implementation der Produktspezifischen Strings
    /// </summary>
    internal class AppSpecificStringsTortaVel : IAppSpecificStrings
    {
        /// <summary>
        /// Each expression-bodied member re-reads the translation resource on every access. A
        /// change in what AppSpecificTranslations returns therefore shows on the next read without
        /// rebuilding this object.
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

        public string AddressStandardAddress0DisplayValue => AppSpecificTranslations.AddressStandardAddress0DisplayValue;

        public string AddressStandardAddress1DisplayValue => AppSpecificTranslations.AddressStandardAddress1DisplayValue;

        public string AddressStandardAddress2DisplayValue => AppSpecificTranslations.AddressStandardAddress2DisplayValue;

        public string AddressEmail1DisplayValue => AppSpecificTranslations.AddressEmail1DisplayValue;

        public string AddressEmail2DisplayValue => AppSpecificTranslations.AddressEmail2DisplayValue;

        /// <summary>
        /// Activation and deactivation each have a title plus three messages: for a company with
        /// contact persons, for one without, and for offline use.
        /// </summary>
        public string AddressDeactivationActivateCompany => AppSpecificTranslations.AddressDeactivationActivateCompany;

        public string AddressDeactivationActivateCompanyWithContactPersonsMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyWithContactPersonsMessage;
        public string AddressDeactivationActivateCompanyWithoutContactPersonsMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyWithoutContactPersonsMessage;

        public string AddressDeactivationActivateCompanyOfflineMessage => AppSpecificTranslations.AddressDeactivationActivateCompanyOfflineMessage;

        public string AddressDeactivationDeactivateCompany => AppSpecificTranslations.AddressDeactivationDeactivateCompany;

        public string AddressDeactivationDeactivateCompanyWithContactPersonsMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyWithContactPersonsMessage;

        public string AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage;

        public string AddressDeactivationDeactivateCompanyOfflineMessage => AppSpecificTranslations.AddressDeactivationDeactivateCompanyOfflineMessage;

        /// <summary>
        /// The $LANG_DE_EN token is returned as written. Nothing here replaces it, so the consumer
        /// of OnlineHelpUrl has to do so.
        /// </summary>
        public string OnlineHelpUrl => "https://help.product.example/MobileApps/$LANG_DE_EN/index.html";

        public string LoginProductLinkUrl => "https://product.example";

        public string ProductName => "TortaVel";

        public string LoginFragmentQrCodeMessageText => AppSpecificTranslations.LoginFragmentQrCodeMessageText;

        /// <summary>
        /// Holds the scheme name alone, without a colon or slashes.
        /// </summary>
        public string ProtocolScheme => "tortavel-mobile";

        public string DatabaseTenantLabel => AppSpecificTranslations.DatabaseTenantLabel;

        public string LoginFragmentTypeSelectionDemo => AppSpecificTranslations.LoginFragmentTypeSelectionDemo;

        public string LoginFragmentTypeSelectionProductWebLink => AppSpecificTranslations.LoginFragmentTypeSelectionProductWebLink;

        /// <summary>
        /// Unlike the expression-bodied members above, this value is stored once at construction
        /// and the same string is returned on every read.
        /// </summary>
        public string PermissionOwnersWidgetExternalPermissionCaption { get; } = "";
    }
}

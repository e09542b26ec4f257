/*
 * Provides the edition's UI strings. Address and permission-owner captions are read from
 * AppSpecificTranslations on every access, ProductName is a fixed literal, and the remaining texts
 * are empty strings.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.CrossApplication.PIA.Strings;

namespace DorvaLin.Core.CrossApplication.PIA.Strings
{
    internal class AppSpecificStringsPIA : IAppSpecificStrings
    {
        /// <summary>
        /// Expression-bodied, so each read goes to AppSpecificTranslations again instead of caching
        /// the first value.
        /// </summary>
        public string Addres1Caption => AppSpecificTranslations.Addres1Caption;
        public string Addres2Caption => AppSpecificTranslations.Addres2Caption;
        public string Addres3Caption => AppSpecificTranslations.Addres3Caption;
        public string AddressUnknownCompany => AppSpecificTranslations.AddressUnknownCompany;
        /// <summary>
        /// The four permission-owner widget texts (the caption, the public and private states, and
        /// the private checkbox) are translated; only the external-permission caption further down
        /// is empty.
        /// </summary>
        public string PermissionOwnersWidgetCaption => AppSpecificTranslations.PermissionOwnersWidgetCaption;
        public string PermissionOwnersWidgetPublic => AppSpecificTranslations.PermissionOwnersWidgetPublic;
        public string PermissionOwnersWidgetPrivate => AppSpecificTranslations.PermissionOwnersWidgetPrivate;
        public string PermissionOwnersWidgetPrivateCheckbox => AppSpecificTranslations.PermissionOwnersWidgetPrivateCheckbox;

        /// <summary>
        /// Display values for the standard addresses and the two e-mail fields also come from the
        /// translations.
        /// </summary>
        public string AddressStandardAddress0DisplayValue => AppSpecificTranslations.AddressStandardAddress0DisplayValue;
        public string AddressStandardAddress1DisplayValue => AppSpecificTranslations.AddressStandardAddress1DisplayValue;
        public string AddressStandardAddress2DisplayValue => AppSpecificTranslations.AddressStandardAddress2DisplayValue;
        public string AddressEmail1DisplayValue => AppSpecificTranslations.AddressEmail1DisplayValue;
        public string AddressEmail2DisplayValue => AppSpecificTranslations.AddressEmail2DisplayValue;


        /// <summary>
        /// The server-version error messages and help URLs are empty strings, not null, so callers
        /// receive a usable string with no content.
        /// </summary>
        public string ErrorMessageMajorServerVersionNotSupported => string.Empty;
        public string ErrorMessageMajorServerVersionNotSupportedWithStoreRedirection => string.Empty;
        public string ErrorMessageMinorServerVersionNotSupported => string.Empty;
        public string EnglishOnlineHelpUrl => string.Empty;

        public string GermanOnlineHelpUrl => string.Empty;

        /// <summary>
        /// The only literal that is not empty; it is the same in every language because it bypasses
        /// the translations.
        /// </summary>
        public string ProductName => "ZALDETOR PIA";

        /// <summary>
        /// Auto-properties with an initializer are set once at construction, unlike the
        /// expression-bodied members around them; both forms yield string.Empty here.
        /// </summary>
        public string IntroductionPageGetToKnowLinkCaption { get; } = string.Empty;
        public string IntroductionPageGetToKnowLinkUrl { get; } = string.Empty;
        public string QrCodeLoginPageCameraInfoText { get; } = string.Empty;

        /// <summary>
        /// Texts of the newer shell and of company handling that this edition has none of; like the
        /// texts above they are empty strings.
        /// </summary>
        public string AddressAssignCompany => string.Empty;
        public string AddressCompany => string.Empty;
        public string AddressDeactivationActivateCompany => string.Empty;
        public string AddressDeactivationActivateCompanyOfflineMessage => string.Empty;
        public string AddressDeactivationActivateCompanyWithContactPersonsMessage => string.Empty;
        public string AddressDeactivationActivateCompanyWithoutContactPersonsMessage => string.Empty;
        public string AddressDeactivationDeactivateCompany => string.Empty;
        public string AddressDeactivationDeactivateCompanyOfflineMessage => string.Empty;
        public string AddressDeactivationDeactivateCompanyWithContactPersonsMessage => string.Empty;
        public string AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage => string.Empty;
        public string DatabaseTenantLabel => string.Empty;
        public string LoginFragmentQrCodeMessageText => string.Empty;
        public string LoginFragmentTypeSelectionDemo => string.Empty;
        public string LoginFragmentTypeSelectionProductWebLink => string.Empty;
        public string LoginProductLinkUrl => string.Empty;
        public string OnlineHelpUrl => string.Empty;
        public string PermissionOwnersWidgetExternalPermissionCaption => string.Empty;
        public string ProtocolScheme => string.Empty;
    }
}

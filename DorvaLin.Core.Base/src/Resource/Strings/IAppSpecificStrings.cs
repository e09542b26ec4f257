/*
 * Gathers, as read-only strings, the texts the app shows: address captions and display values,
 * permission owner widget labels, company activation and deactivation prompts, login and product
 * texts, links and a protocol scheme. Nothing here can be set, so an implementation decides each
 * value and consumers only read it.
 */
using System.Diagnostics.CodeAnalysis;

namespace DorvaLin.Core.Base.Resource.Strings
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1609:PropertyDocumentationMustHaveText", Justification = "Not yet documented")]
    public interface IAppSpecificStrings
    {
        string Addres1Caption { get; }
        string Addres2Caption { get; }
        string Addres3Caption { get; }

        string AddressCompany { get; }
        string AddressUnknownCompany { get; }
        string AddressAssignCompany { get; }

        string PermissionOwnersWidgetCaption { get; }
        string PermissionOwnersWidgetPublic { get; }
        string PermissionOwnersWidgetPrivate { get; }
        string PermissionOwnersWidgetExternalPermissionCaption { get; }

        /// <summary>
        /// The caption of the single selection list item for setting a permission owner id to null
        /// </summary>
        string PermissionOwnersWidgetPrivateCheckbox { get; }

        /// <summary>
        /// Standard address display values are numbered 0 to 2, while email values are numbered 1
        /// and 2, so the two numbering schemes start at different indexes.
        /// </summary>
        string AddressStandardAddress0DisplayValue { get; }
        string AddressStandardAddress1DisplayValue { get; }
        string AddressStandardAddress2DisplayValue { get; }
        string AddressEmail1DisplayValue { get; }
        string AddressEmail2DisplayValue { get; }

        /// <summary>
        /// Activation and deactivation mirror each other member for member: a title, then messages
        /// for a company with contact persons, without them, and while offline.
        /// </summary>
        string AddressDeactivationActivateCompany { get; }
        string AddressDeactivationActivateCompanyWithContactPersonsMessage { get; }
        string AddressDeactivationActivateCompanyWithoutContactPersonsMessage { get; }
        string AddressDeactivationActivateCompanyOfflineMessage { get; }

        string AddressDeactivationDeactivateCompany { get; }
        string AddressDeactivationDeactivateCompanyWithContactPersonsMessage { get; }
        string AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage { get; }
        string AddressDeactivationDeactivateCompanyOfflineMessage { get; }

        /// <summary>
        /// Both links are typed as plain strings, not Uri, so any Uri parsing happens at the
        /// caller.
        /// </summary>
        string OnlineHelpUrl { get; }
        string LoginProductLinkUrl { get; }
        string ProductName { get; }
        string LoginFragmentQrCodeMessageText { get; }

        string ProtocolScheme { get; }

        string DatabaseTenantLabel { get; }

        /// <summary>
        /// The demo mode option in the login type selection
        /// </summary>
        string LoginFragmentTypeSelectionDemo { get; }

        /// <summary>
        /// The product weblink option in the login type selection
        /// </summary>
        string LoginFragmentTypeSelectionProductWebLink { get; }
    }
}

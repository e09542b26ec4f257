/*
 * String identifiers attached to UI controls so they can be found by id, grouped as list item
 * parts, login form, settings screen, selectors and opportunity positions. Because they are const
 * fields, each value is copied into every compiled caller, so changing a string means rebuilding
 * those callers and updating anything that looks a control up by the old text.
 */
using System.Diagnostics.CodeAnalysis;

namespace DorvaLin.Core.Base.Resource
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Redundant documentation")]
    public static class AccessibilityIds
    {
        /// <summary>
        /// List item parts share the "ListItem_" prefix and differ only in the lowercase part name
        /// after it.
        /// </summary>
        public const string ListItemCaption = "ListItem_caption";
        public const string ListItemDescription = "ListItem_description";
        public const string ListItemMinus = "ListItem_minus";
        public const string ListItemRemove = "ListItem_remove";

        /// <summary>
        /// Login form ids carry no suffix, unlike the settings versions further down.
        /// </summary>
        public const string UsernameField = "Username";
        public const string PasswordField = "Password";
        public const string LoginSettingsButton = "LoginSettingsButton";
        public const string LoginButton = "LoginButton";

        public const string ServerField = "ServerAddress";
        public const string TenantField = "TenantSetting";
        public const string PortField = "PortNumber";
        public const string SslSwitch = "SSLSwitch";

        public const string SettingsOkButton = "SettingsOkButton";

        /// <summary>
        /// These repeat the base names of ServerField, TenantField and PortField with a "_value"
        /// suffix; for example "ServerAddress" and "ServerAddress_value" stay distinct, so the
        /// login field and the settings entry never share an id.
        /// </summary>
        public const string SettingsServerField = "ServerAddress_value";
        public const string SettingsTenantField = "TenantSetting_value";
        public const string SettingsPortField = "PortNumber_value";
        /// <summary>
        /// Suffixes follow the control kind: "_value" for switches and fields, "_button" for
        /// buttons, "_checkbox" below for the toggle-all box.
        /// </summary>
        public const string AutoCreatePhoncallsSwitch = "AutoCreatePhoneCalls_value";
        public const string OfflineEnableSwitch = "OfflineEnable_value";
        public const string OfflineDossierTypesButton = "DossierOfflineTypes_button";
        public const string SyncButton = "Sync_button";
        public const string SyncDetailsButton = "SyncDetails_button";
        public const string AutoSendCrashReportSwitch = "AutoSendCrashReport_value";
        public const string AboutButton = "About_button";

        public const string BusinessCardAction = "BusinessCardAction";
        public const string MainTitle = "MainTitle";

        public const string ObjectTypeSelectorToggleAll = "ObjectTypeSelectorToggleAll_checkbox";
        public const string SuggestedStringItem = "SuggestedStringItem_value";

        /// <summary>
        /// Used for the opportunity position "+" button in the list view
        /// </summary>
        public const string OpportunityPositionListAdd = "OpportunityPositionList_Add";

        /// <summary>
        /// All opportunity position ids start with "OpportunityPosition_"; the product search id
        /// adds a second underscore, "Product_Search".
        /// </summary>
        public const string OpportunityPositionEdit = "OpportunityPosition_Edit";
        public const string OpportunityPositionCaption = "OpportunityPosition_Caption";
        public const string OpportunityPositionProductId = "OpportunityPosition_ProductId";
        public const string OpportunityPositionProductSearch = "OpportunityPosition_Product_Search";
        public const string OpportunityPositionTotalSum = "OpportunityPosition_TotalSum";

        /// <summary>
        /// Read and Edit variants form pairs for quantity, discount, price and sum, so a shown
        /// value and its input control get different ids.
        /// </summary>
        public const string OpportunityPositionQuantityRead = "OpportunityPosition_QuantityRead";
        public const string OpportunityPositionDiscountRead = "OpportunityPosition_DiscountRead";
        public const string OpportunityPositionPriceRead = "OpportunityPosition_PriceRead";
        public const string OpportunityPositionSumRead = "OpportunityPosition_SumRead";

        public const string OpportunityPositionQuantityEdit = "OpportunityPosition_QuantityEdit";
        public const string OpportunityPositionDiscountEdit = "OpportunityPosition_DiscountEdit";
        public const string OpportunityPositionPriceEdit = "OpportunityPosition_PriceEdit";
        public const string OpportunityPositionSumEdit = "OpportunityPosition_SumEdit";
    }
}

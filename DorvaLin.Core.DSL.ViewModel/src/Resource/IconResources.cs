/*
 * Holds string resource names for notification, sublabel and permission-owner icons; as const
 * fields, their values are compiled into each caller, so a rename needs callers rebuilt.
 */
namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public static class IconResources
    {
        public const string NotificationLastLoginIcon = "notification_icon_lastlogin";
        public const string NotificationMarkFavoriteIcon = "notification_icon_mark_favorite";
        public const string NotificationUnmarkFavoriteIcon = "notification_icon_unmark_favorite";
        public const string NotificationHintIcon = "notification_icon_hint";
        public const string NotificationWarningIcon = "notification_icon_warning";
        public const string NotificationErrorIcon = "notification_icon_error";
        public const string NotificationSuccessIcon = "notification_icon_success";
        /// <summary>
        /// Sublabel names put icon last, unlike the notification names that put it first.
        /// </summary>
        public const string SublabelErrorIcon = "sublabel_error_icon";
        public const string SublabelWarningIcon = "sublabel_warning_icon";
        /// <summary>
        /// Permission-owner names carry no icon part.
        /// </summary>
        public const string PermissionOwnerTypeUser = "permissionowner_user";
        public const string PermissionOwnerTypeGroup = "permissionowner_group";
        public const string PermissionOwnerTypeResource = "permissionowner_resource";
    }
}

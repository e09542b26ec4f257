/*
 * Integer sync and invitation state codes, grouped by range. -1 means no Exchange sync setting and
 * 0 to 4 are Exchange sync states; -2 to -7, -20 and -21 are invitation management modes, and -30
 * and -31 are the two MicrosoftTeams codes.
 */
namespace LorleRix.DomainEntity
{
    public static class SyncStateConstants
    {
        public const int ExchangeSyncNotSpecified = -1;

        public const int ExchangeSyncDoNotConvert = 0;

        public const int ExchangeSyncConvertedAndReadyToSync = 1;

        public const int ExchangeSyncRequestForConversion = 2;

        public const int ExchangeSyncConvertedButDoNotSync = 3;

        public const int ExchangeSyncIncompleteRecurrence = 4;

        public const int InvitationManagementInternal = -2;

        public const int InvitationManagementExternal = -3;

        public const int InvitationManagementChangeOrganizer = -4;

        public const int InvitationManagementInternalNotifyAlways = -5;

        public const int InvitationManagementInternalNotifyNever = -6;

        public const int InvitationManagementExternalManaged = -7;

        /// <summary>
        /// These codes jump from -7 to -20, so -8 to -19 are not defined here.
        /// </summary>
        public const int InvitationManagementConvertInProgress = -20;

        public const int InvitationManagementConvertInProgress2 = -21;

        public const int MicrosoftTeams = -30;

        public const int MicrosoftTeamsTestMode = -31;
    }
}

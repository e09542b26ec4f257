namespace DorvaLin.Core.Base.Resource.Strings {
    public partial class Strings {
        
        public static string TrustSelfSignedCertificateQuestion {
            get {
                return ResourceManager.GetString("TrustSelfSignedCertificateQuestion", resourceCulture);
            }
        }
        
        public static string UpdatetimestampFieldDisplayName {
            get {
                return ResourceManager.GetString("UpdatetimestampFieldDisplayName", resourceCulture);
            }
        }
        
        public static string UpdateuserFieldDisplayName {
            get {
                return ResourceManager.GetString("UpdateuserFieldDisplayName", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageLoginButtonLabel {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageLoginButtonLabel", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageMessageText {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageMessageText", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageMultipleRemainingRetriesText {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageMultipleRemainingRetriesText", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageOneRemainingRetryText {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageOneRemainingRetryText", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageSkipButtonLabel {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageSkipButtonLabel", resourceCulture);
            }
        }
        
        public static string UpgradeAuthenticationPageTitle {
            get {
                return ResourceManager.GetString("UpgradeAuthenticationPageTitle", resourceCulture);
            }
        }
        
        public static string UploadContactImageChangeLabel {
            get {
                return ResourceManager.GetString("UploadContactImageChangeLabel", resourceCulture);
            }
        }
        
        public static string UploadContactImageFormatNotSupportedErrorMessage {
            get {
                return ResourceManager.GetString("UploadContactImageFormatNotSupportedErrorMessage", resourceCulture);
            }
        }
        
        public static string UploadContactImageOfflineErrorMessage {
            get {
                return ResourceManager.GetString("UploadContactImageOfflineErrorMessage", resourceCulture);
            }
        }
        
        public static string UploadInProgressUploadTitle {
            get {
                return ResourceManager.GetString("UploadInProgressUploadTitle", resourceCulture);
            }
        }
        
        public static string UploadMultiplePhotoCommandLabel {
            get {
                return ResourceManager.GetString("UploadMultiplePhotoCommandLabel", resourceCulture);
            }
        }
        
        public static string UploadPhotoCommandLabel {
            get {
                return ResourceManager.GetString("UploadPhotoCommandLabel", resourceCulture);
            }
        }
        
        public static string UsernameLabel {
            get {
                return ResourceManager.GetString("UsernameLabel", resourceCulture);
            }
        }
        
        public static string ValidationIssueFieldValueLargerThanMaximum {
            get {
                return ResourceManager.GetString("ValidationIssueFieldValueLargerThanMaximum", resourceCulture);
            }
        }
        
        public static string ValidationIssueFieldValueSmallerThanMinimum {
            get {
                return ResourceManager.GetString("ValidationIssueFieldValueSmallerThanMinimum", resourceCulture);
            }
        }
        
        public static string VCardImportCouldNotReadFileErrorText {
            get {
                return ResourceManager.GetString("VCardImportCouldNotReadFileErrorText", resourceCulture);
            }
        }
        
        public static string VCardImportLoggedOutWarningText {
            get {
                return ResourceManager.GetString("VCardImportLoggedOutWarningText", resourceCulture);
            }
        }
        
        public static string VCardImportOfflineMessage {
            get {
                return ResourceManager.GetString("VCardImportOfflineMessage", resourceCulture);
            }
        }
        
        public static string ViewListCaption {
            get {
                return ResourceManager.GetString("ViewListCaption", resourceCulture);
            }
        }
        
        public static string ViewSettingsSectionCaption {
            get {
                return ResourceManager.GetString("ViewSettingsSectionCaption", resourceCulture);
            }
        }
        
        public static string WatchInitialSyncRequiredMessage {
            get {
                return ResourceManager.GetString("WatchInitialSyncRequiredMessage", resourceCulture);
            }
        }
        
        public static string WatchInitialSyncRequiredTitle {
            get {
                return ResourceManager.GetString("WatchInitialSyncRequiredTitle", resourceCulture);
            }
        }
        
        public static string WatchNoContentMessage {
            get {
                return ResourceManager.GetString("WatchNoContentMessage", resourceCulture);
            }
        }
        
        public static string WatchNoContentTitle {
            get {
                return ResourceManager.GetString("WatchNoContentTitle", resourceCulture);
            }
        }
        
        public static string WatchOutdatedAppVersionMessage {
            get {
                return ResourceManager.GetString("WatchOutdatedAppVersionMessage", resourceCulture);
            }
        }
        
        public static string WatchPhoneAppNeededButton {
            get {
                return ResourceManager.GetString("WatchPhoneAppNeededButton", resourceCulture);
            }
        }
        
        public static string WatchPhoneAppNeededMessage {
            get {
                return ResourceManager.GetString("WatchPhoneAppNeededMessage", resourceCulture);
            }
        }
        
        public static string WatchPhoneAppNeededTitle {
            get {
                return ResourceManager.GetString("WatchPhoneAppNeededTitle", resourceCulture);
            }
        }
        
        public static string WebAppCameraPermissionRequestMessage {
            get {
                return ResourceManager.GetString("WebAppCameraPermissionRequestMessage", resourceCulture);
            }
        }
        
        public static string WebAppCameraPermissionRequestTitle {
            get {
                return ResourceManager.GetString("WebAppCameraPermissionRequestTitle", resourceCulture);
            }
        }
        
        public static string WeekdayFriday {
            get {
                return ResourceManager.GetString("WeekdayFriday", resourceCulture);
            }
        }
        
        public static string WeekdayMonday {
            get {
                return ResourceManager.GetString("WeekdayMonday", resourceCulture);
            }
        }
        
        public static string WeekdaySaturday {
            get {
                return ResourceManager.GetString("WeekdaySaturday", resourceCulture);
            }
        }
        
        public static string WeekdaySunday {
            get {
                return ResourceManager.GetString("WeekdaySunday", resourceCulture);
            }
        }
        
        public static string WeekdayThursday {
            get {
                return ResourceManager.GetString("WeekdayThursday", resourceCulture);
            }
        }
        
        public static string WeekdayTuesday {
            get {
                return ResourceManager.GetString("WeekdayTuesday", resourceCulture);
            }
        }
        
        public static string WeekdayWednesday {
            get {
                return ResourceManager.GetString("WeekdayWednesday", resourceCulture);
            }
        }
        
        public static string WholedayPostfix {
            get {
                return ResourceManager.GetString("WholedayPostfix", resourceCulture);
            }
        }
        
        public static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
    }
}

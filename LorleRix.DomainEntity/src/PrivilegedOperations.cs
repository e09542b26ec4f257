/*
 * Names of privileged operations as string constants.
 */
namespace LorleRix.DomainEntity
{
    public static class PrivilegedOperations
    {
        public const string AllowMobileAppsOffline = "ALLOWMOBILEAPPSOFFLINE";

        public const string AllowMobileApps = "ALLOWMOBILEAPPS";

        public const string AllowAutoLogin = "ALLOWAUTOLOGIN";

        /// <summary>
        /// This is the only value not in the uppercase ALLOW form, so case-sensitive comparisons
        /// must use "Import" exactly as written.
        /// </summary>
        public const string AllowContactsImport = "Import";

        public const string AllowContentGrabber = "ALLOWCONTENTGRABBER";

        public const string AllowEbidInsight = "ALLOWINSIGHT";

        public const string AllowJournalView = "ALLOWJOURNALVIEW";
    }
}

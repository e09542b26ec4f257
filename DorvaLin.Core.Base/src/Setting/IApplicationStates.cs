using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Base.Setting
{
    /// <summary>
    /// Contains states of the dorvaLin application in general, which survive between sessions.
    /// </summary>
    public interface IApplicationStates
    {
        /// <summary>
        /// These values are kept between sessions.
        /// </summary>
        ISetting<string> LastUsedLanguage { get; }

        ISetting<string> Language { get; }

        /// <summary>
        /// Timestamp (in UTC) of when the last synchronization has finished (regardless of it's success).
        /// Contains <see cref="long.MinValue"/>, if a synchronization-attempt has not been made until now.
        /// </summary>
        ISetting<long> LastSyncedTimestamp { get; }

        /// <summary>
        /// True, if the cached metadata may be used for the current user.
        /// </summary>
        ISetting<bool> MetadataCachingEnabled { get; }

        /// <summary>
        /// Contains the last sync summary. It is reloaded from the server, if missed (eg. new session).
        /// </summary>
        ISetting<SyncOperationSummary> SyncSummary { get; }

        /// <summary>
        /// Chooses which storage the sync uses.
        /// </summary>
        ISetting<bool> UseSyncFrameworkStorage { get; }

        /// <summary>
        /// Ticks of the moment the app last went into the background (the fingerprint check on return reads it).
        /// </summary>
        ISetting<long> FingerprintGoingIntoBackgroundTimestamp { get; }

        /// <summary>
        /// The dossier type for the company view/list. Can be set to unset by the user, when a picture or menu
        /// shows, asking for which dossier type to set. This setting gets (and has to) determined from another server setting
        /// and allowed (write/read) dossier types.
        /// </summary>
        ISetting<DossierType> CompanyDossierType { get; }

        /// <summary>
        /// The dossier type for the contact person view/list. Can be set to unset by the user, when a picture or menu
        /// shows, asking for which dossier type to set. This setting gets (and has to) determined from another server setting
        /// and allowed (write/read) dossier types.
        /// </summary>
        ISetting<DossierType> ContactPersonDossierType { get; }

        /// <summary>
        /// Raw format: [guid][recordsInFile][recordsAdapted][recordsErrored][recordsSkipped]
        /// </summary>
        ISetting<string> LastAddressImportInfo { get; }

        /// <summary>
        /// Contains the configuration tag of the most recently successfully executed desktop shortcut creation operation (if any).
        /// </summary>
        ISetting<string> LastDesktopShortcutConfigurationTag { get; }

        /// <summary>
        /// The rendered watch content apps fetched from the server.
        /// </summary>
        ISetting<string> RenderedWatchContentAppsEtag { get; }

        /// <summary>
        /// A timestamp held as a long, like LastSyncedTimestamp.
        /// </summary>
        ISetting<long> CallerIdentificationInfoUpdatedTimestamp { get; }

        ISetting<string> CustomHtmlEditorEtag { get; }

        /// <summary>
        /// Counts failed verifications; used with VerificationLockoutTimestamp to lock out further
        /// attempts.
        /// </summary>
        ISetting<int> FailedVerificationAttempts { get; }

        ISetting<long> VerificationLockoutTimestamp { get; }

        /// <summary>
        /// Maps strings to strings for certificates accepted in web views.
        /// </summary>
        ISetting<Dictionary<string, string>> TrustedWebViewCertificates { get; }

        /// <summary>
        /// Counts how many times the OAuth upgrade has been skipped.
        /// </summary>
        ISetting<int> OAuthUpgradeSkipCount { get; }

        /// <summary>
        /// Indicates whether script elements should be blocked from being loaded in web views.
        /// </summary>
        ISetting<bool> WebContentInspectionEnabled { get; }
    }
}

/*
 * Declares the per-login session. The current user, login data and server version can be set,
 * while the settings are grouped behind a get-only ISessionSettings.
 */
using VelreRa.Http;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Interface
{
    /// <summary>
    /// Session containing session-specific data that changes with each login
    /// </summary>
    public interface ISession
    {
        CurrentUserObject CurrentUser { get; set; }

        ILoginData LoginData { get; set; }

        ServerVersionInformation ServerVersion { get; set; }

        ISessionSettings Settings { get; }
    }

    public interface ISessionSettings
    {
        GeneralSettingsObject General { get; set; }
        /// <summary>
        /// Unlike the other settings, Dossier is wrapped in VelreRa.Util.AsyncLazy rather than held
        /// as a plain object.
        /// </summary>
        VelreRa.Util.AsyncLazy<LorleRix.DomainEntity.Settings.DossierSettingsObject> Dossier { get; set; }
        ISmartSearchSettingsObject SmartSearch { get; set; }
        TimeRecordingSettingsObject TimeRecording { get; set; }
        /// <summary>
        /// Calendar, Ticket and Receipt have only getters, so callers cannot replace them through
        /// this interface.
        /// </summary>
        CalendarSettingsObject Calendar { get; }
        TicketSettingsObject Ticket { get; }
        ReceiptSettingsObject Receipt { get; }
        OfflineSyncSettingsObject OfflineSync { get; set; }
        ExpensesSettingsObject Expenses { get; set; }
        OpportunitySettingsObject Opportunity { get; set; }
        MapsSettingsObject Maps { get; set; }
    }
}

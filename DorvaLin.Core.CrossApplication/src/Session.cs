using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using VelreRa.Http;
using VelreRa.Util;

namespace DorvaLin.Core.CrossApplication
{
    /// <summary>
    /// The older shell's session (CrossApp builds one and registers it as ISession): the values the
    /// login and the application initializer set at each login. Calendar, ticket and receipt settings
    /// are kept as objects of their own that are filled in place.
    /// </summary>
    public class Session : ISession
    {
        public CurrentUserObject CurrentUser { get; set; }

        public ILoginData LoginData { get; set; }

        public ServerVersionInformation ServerVersion { get; set; }

        public ISessionSettings Settings { get; } = new SessionSettings();

        private sealed class SessionSettings : ISessionSettings
        {
            public GeneralSettingsObject General { get; set; }

            public AsyncLazy<DossierSettingsObject> Dossier { get; set; }

            public ISmartSearchSettingsObject SmartSearch { get; set; }

            public TimeRecordingSettingsObject TimeRecording { get; set; }

            public CalendarSettingsObject Calendar { get; } = new CalendarSettingsObject();

            public TicketSettingsObject Ticket { get; } = new TicketSettingsObject();

            public ReceiptSettingsObject Receipt { get; } = new ReceiptSettingsObject();

            public OfflineSyncSettingsObject OfflineSync { get; set; }

            public ExpensesSettingsObject Expenses { get; set; }

            public OpportunitySettingsObject Opportunity { get; set; }

            public MapsSettingsObject Maps { get; set; }
        }
    }
}
